/*
 * Supplies branding values for the installer UI, read from an optional SimSkin.dll next to the
 * executing assembly, or else from built-in resources and UIStrings defaults. Current creates the
 * shared instance on first use, which loads that assembly and creates its SimSkin.Skin type. Each
 * property then reads the public instance property of the same name from that object by reflection
 * on every access. It falls back to the matching default field when the skin is absent, the
 * property is missing or the value has the wrong type. Load and lookup failures are logged and
 * answered with defaults.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation
{
    public class SimSkin
    {
        #region Fields

        /// <summary>
        /// Field initializers run before the constructor body, so each default is read once per
        /// instance, before the skin assembly is loaded.
        /// </summary>
        private readonly string DEFAULT_APPNAME = UIStrings.App_Name;
        private readonly Icon DEFAULT_APPICON = Properties.Resources.AICM;
        private readonly Image DEFAULT_LOGOIMAGE = Properties.Resources.symlogo;
        private readonly Image DEFAULT_MAINIMAGE = Properties.Resources.InstallIcon;
        private readonly Color DEFAULT_TITLETEXTCOLOR = Color.FromArgb(0, 0, 0);
        private readonly Color DEFAULT_HELPTEXTCOLOR = Color.Gray;
        private readonly Image DEFAULT_WATERMARK = Properties.Resources.CDPart;
        private readonly Color DEFAULT_SELECTEDPRODUCTCOLOR = Color.FromArgb(209, 221, 235);
        private readonly Color DEFAULT_LINECOLOR = Color.FromArgb(247, 182, 62);
        private readonly Color DEFAULT_LINESHADOWCOLOR = Color.Gray;
        private readonly string DEFAULT_CONSOLENAME = UIStrings.Console_Name;
        private readonly string DEFAULT_APPSERVERNAME = UIStrings.Application_Server;
        private readonly string DEFAULT_AGENTNAME = UIStrings.Agent_Name;
        private readonly string DEFAULT_APPSERVER6XSHORTNAME = UIStrings.NS_6x;
        private readonly string DEFAULT_APPSERVER7XSHORTNAME = UIStrings.NS_7;
        private readonly string DEFAULT_BRANDNAME = UIStrings.Brand_Name;

        private static SimSkin _instance;
        /// <summary>
        /// Holds the SimSkin.Skin object from the skin assembly, or null when loading failed; every
        /// lookup depends on it.
        /// </summary>
        private object _classSkin;

        #endregion

        #region Initialize
        private static SimSkin Load()
        {
            // The skin file is expected in the same directory as this assembly, with the path
            // joined by a backslash.
            return new SimSkin(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\SimSkin.dll");
        }

        public static SimSkin Current
        {
            get
            {
                // Built on first access and reused afterwards, so later reads do not reload the
                // skin assembly.
                if (_instance == null)
                {
                    _instance = SimSkin.Load();
                }
                return _instance;
            }
        }

        private SimSkin(string assemblyPath)
        {
            LoadAssembly(assemblyPath);
        }

        private void LoadAssembly(string assemblyPath)
        {
            try
            {
                Assembly execAssembly = System.Reflection.Assembly.LoadFrom(assemblyPath);
                LogActivity.ReportInfo(String.Format("Loading skin assembly from {0}", assemblyPath));
                    
                // GetType returns null when the type is absent, which makes CreateInstance throw
                // and ends in the catch below, just like a missing file.
                Type sklasstype = execAssembly.GetType("SimSkin.Skin");
                _classSkin = Activator.CreateInstance(sklasstype);
            }
            catch (Exception e)
            {
                LogActivity.ReportException(String.Format("Error while loading skin assembly '{0}' - Using defaults", assemblyPath), e);
                // With a null skin, every property returns its default without any reflection.
                _classSkin = null;
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Reads a public instance property by name. A missing property leaves p null, and a value
        /// of another type fails the cast; both throw inside the try, are logged, and give
        /// defValue. An existing property that returns null passes the cast for reference types, so
        /// null is returned; for Color the unbox fails and the default is used.
        /// </summary>
        private T GetSkinValue<T>(string name, T defValue)
        {
            if (_classSkin != null)
            {
                try
                {
                    Type t = _classSkin.GetType();
                    PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    var res = (T)p.GetValue(_classSkin, null);
                    return res;
                }
                catch (Exception e)
                {
                    LogActivity.ReportException(String.Format("Error while getting property '{0}' from skin assembly - Using default value", name), e);
                }
            }
            return defValue;
        }

        #endregion

        #region Properties

        public Image LogoImage { get { return GetSkinValue("LogoImage", DEFAULT_LOGOIMAGE); } }
        public string BrandName { get { return GetSkinValue("BrandName", DEFAULT_BRANDNAME); } }
        public Icon AppIcon { get { return GetSkinValue("AppIcon", DEFAULT_APPICON); } }
        public string AppName { get { return GetSkinValue("AppName", DEFAULT_APPNAME); } }
        public Image MainImage { get { return GetSkinValue("MainImage", DEFAULT_MAINIMAGE); } }
        public Image WatermarkImage { get { return GetSkinValue("WatermarkImage", DEFAULT_WATERMARK); } }
        public Color SelectedProductColor { get { return GetSkinValue("SelectedProductColor", DEFAULT_SELECTEDPRODUCTCOLOR); } }
        public Color HeaderLineColor { get { return GetSkinValue("HeaderLineColor", DEFAULT_LINECOLOR); } }
        public Color HeaderLineShadowColor { get { return GetSkinValue("HeaderLineShadowColor", DEFAULT_LINESHADOWCOLOR); } }
        public Color TitleTextColor { get { return GetSkinValue("TitleTextColor", DEFAULT_TITLETEXTCOLOR); } }
        public Color HelpTextColor { get { return GetSkinValue("HelpTextColor", DEFAULT_HELPTEXTCOLOR); } }
        public string AppServerName { get { return GetSkinValue("AppServerName", DEFAULT_APPSERVERNAME); } }
        public string ConsoleName { get { return GetSkinValue("ConsoleName", DEFAULT_CONSOLENAME); } }
        public string AgentName { get { return GetSkinValue("AgentName", DEFAULT_AGENTNAME); } }
        public string AppServer6xShortName { get { return GetSkinValue("AppServer6xShortName", DEFAULT_APPSERVER6XSHORTNAME); } }
        public string AppServer7xShortName { get { return GetSkinValue("AppServer7xShortName", DEFAULT_APPSERVER7XSHORTNAME); } }

        #endregion

        public Image GetBillboardImage(string name)
        {
            try
            {
                // Calls the skin's GetBillboardImage(name) by late binding; with no skin loaded,
                // _classSkin.GetType() throws and is caught, so the built-in image is returned.
                return (Image)_classSkin.GetType().InvokeMember("GetBillboardImage", BindingFlags.InvokeMethod, null, _classSkin, new Object[] { name }, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                LogActivity.ReportException("Error while invoking 'GetBillboardImage()' from SimSkin.dll - Using default value", e);
            }

            // The fallback ignores name and returns the same image for every request.
            return Properties.Resources.BILLBOARD_1;
        }
        
    }

}
