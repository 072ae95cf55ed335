/*
 * Builds a package file's location from its repository and file name. The source counts as remote
 * when the resulting URI text starts with "http" and as local otherwise.
 */
using System;
using System.IO;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation
{
    public class PackageSource
    {
        private readonly Package _pkg;
        public PackageSource(Package p)
        {
            Source = new Uri(Path.Combine(FormatUri(p.Repository).ToString(), p.FileName));
            this._pkg = p;
        }

        private static Uri FormatUri(string path)
        {
            string formattedPath = path;
            if (!path.EndsWith("/") && !path.EndsWith("\\"))
            {
                formattedPath = path + "\\";
                if (formattedPath.StartsWith("http"))
                {
                    formattedPath = formattedPath.Replace('\\', '/');
                }
            }
            return new Uri(formattedPath);
        }

        private Uri _src;
        public enum Type
        {
            Local,
            Remote
        }

        public Uri Source
        {
            get { return _src; }
            set
            {
                _src = value;
                if (_src.ToString().StartsWith("http"))
                    SourceType = Type.Remote;
                else
                    SourceType = Type.Local;
            }
        }

        public Type SourceType { get; private set;}
        public Package Package // keep as object reference to updated version of data
        {
            get {return _pkg;}
        }
    }
}
