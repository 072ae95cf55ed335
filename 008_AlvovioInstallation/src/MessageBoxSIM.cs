/*
 * Wraps the WinForms MessageBox in a prompt-dialog object that stores its text, caption, buttons,
 * icon and default button when it is created, and shows them only when ShowDialog is called. Each
 * Create overload picks a MessageBoxSIMType that records which of those arguments were supplied.
 * ShowDialog switches on that type to call the matching MessageBox.Show overload. Before display,
 * TrimText shortens the message until it fits inside part of the screen's working area, measuring
 * it with the system message font read through SystemParametersInfo. DialogResult reports a
 * fallback answer until the box has been shown, and afterwards the button the user picked.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Alvovio.Installation
{
    internal class MessageBoxSIM : IPromptDialog
    {
        /// <summary>
        /// Each value names the set of arguments that ShowDialog forwards to MessageBox.Show;
        /// TextOnly, and any value not matched there, falls to the text-only call.
        /// </summary>
        private enum MessageBoxSIMType
        {
            TextOnly,
            TextAndCaption,
            TextCaptionAndButtons,
            TextCaptionButtonsAndIcon,
            TextCaptionButtonsIconAndDefaultButton
        }

        #region NativeMethod SystemParametersInfo

        /// <summary>
        /// This action code makes SystemParametersInfo fill a NONCLIENTMETRICS structure.
        /// </summary>
        private const int SPI_GETNONCLIENTMETRICS = 41; // 0x0029

        /// <summary>
        /// Mirrors the Win32 LOGFONT layout field for field, and CharSet.Auto keeps the face name
        /// in the same character width as the entry point picked with the same setting on the
        /// import below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        private struct LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            /// <summary>
            /// The face name is a fixed 32-character inline buffer, not a pointer, so it has to be
            /// marshalled by value.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceSize;
        }

        /// <summary>
        /// Sequential layout with each LOGFONT inline; its marshalled size is passed to the native
        /// call, so adding, removing or reordering fields changes what Windows is asked to fill.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct NONCLIENTMETRICS { 
            public int cbSize;
            public int iBorderWidth;
            public int iScrollWidth;
            public int iScrollHeight;
            public int iCaptionWidth;
            public int iCaptionHeight;
            public MessageBoxSIM.LOGFONT lfCaptionFont;
            public int iSmCaptionWidth;
            public int iSmCaptionHeight;
            public MessageBoxSIM.LOGFONT lfSmCaptionFont;
            public int iMenuWidth;
            public int iMenuHeight;
            public MessageBoxSIM.LOGFONT lfMenuFont;
            public MessageBoxSIM.LOGFONT lfStatusFont;
            /// <summary>
            /// This is the only member the class reads: the font Windows uses for message box text.
            /// </summary>
            public MessageBoxSIM.LOGFONT lfMessageFont;
        }

        /// <summary>
        /// Only the NONCLIENTMETRICS form of this API is declared, so it suits
        /// SPI_GETNONCLIENTMETRICS alone.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SystemParametersInfo(int uiAction, int uiParam, ref MessageBoxSIM.NONCLIENTMETRICS ncMetrics, int fWinIni);

        #endregion

        /// <summary>
        /// Starts as the fallback answer chosen at construction and is overwritten with the user's
        /// choice by each ShowDialog call.
        /// </summary>
        private DialogResult _result;
        /// <summary>
        /// Selects the MessageBox.Show overload in ShowDialog; stored fields that the type does not
        /// cover are ignored there.
        /// </summary>
        private MessageBoxSIMType _type;
        private string _text;
        private string _caption;
        private MessageBoxButtons _buttons;
        private MessageBoxIcon _icon;
        private MessageBoxDefaultButton _defaultButton;

        /// <summary>
        /// Returns null if the native call fails or throws (no user32, e.g. under Mono). Callers then
        /// measure with the system's message box font.
        /// </summary>
        private static Font GetMessageBoxFont()
        {
            MessageBoxSIM.NONCLIENTMETRICS nonclientMetrics = new MessageBoxSIM.NONCLIENTMETRICS();
            // The native call reads cbSize to learn how much it may write, so it must be set
            // before the call and match the struct's marshalled size; the same value also goes in
            // as uiParam.
            nonclientMetrics.cbSize = Marshal.SizeOf(typeof(MessageBoxSIM.NONCLIENTMETRICS));
            try
            {
                // On success the LOGFONT is turned into a GDI+ Font; a false return leads to null.
                if (MessageBoxSIM.SystemParametersInfo(SPI_GETNONCLIENTMETRICS, nonclientMetrics.cbSize, ref nonclientMetrics, 0))
                    return Font.FromLogFont(nonclientMetrics.lfMessageFont);
                
                Marshal.GetLastWin32Error();
                return (Font) null;
            }
            catch (Exception)
            {
            }
            return (Font) null;
        }

        /// <summary>
        /// Cuts text, with no ellipsis, until it fits within 9/10 of the working area's width and
        /// 7/8 of its height when word-wrapped in the message font. Each pass keeps the first three
        /// quarters of the characters, so 1000 characters become 750, then 562, then 421, until the
        /// measured size fits.
        /// </summary>
        public static string TrimText(string text)
        {
            Size size1 = SystemInformation.WorkingArea.Size;
            // For a 1920x1040 working area, the bounds become 1728 wide and 910 high.
            size1.Height = size1.Height * 7 / 8;
            size1.Width = size1.Width * 9 / 10;
            for (; ; )
            {
                // The same bounds serve as the proposed size and as the limit; the font is read
                // from the system again on every pass.
                Size size2 = TextRenderer.MeasureText(text, MessageBoxSIM.GetMessageBoxFont() ?? SystemFonts.MessageBoxFont, size1, TextFormatFlags.WordBreak);
                if (size2.Width > size1.Width || size2.Height > size1.Height)
                    text = text.Substring(0, text.Length * 3 / 4);
                else
                    break;
            }
            return text;
        }

        /// <summary>
        /// Used when the caller supplies the answer DialogResult should report before the box is
        /// shown.
        /// </summary>
        private MessageBoxSIM(MessageBoxSIMType type, DialogResult defaultResult, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            this._type = type;
            this._text = text;
            this._caption = caption;
            this._buttons = buttons;
            this._icon = icon;
            this._defaultButton = defaultButton;
            this._result = defaultResult;
        }

        /// <summary>
        /// Derives the pre-display answer from the buttons through GetDefaultResult.
        /// </summary>
        private MessageBoxSIM(MessageBoxSIMType type, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            this._type = type;
            this._text = text;
            this._caption = caption;
            this._buttons = buttons;
            this._icon = icon;
            this._defaultButton = defaultButton;
            this._result = GetDefaultResult(buttons);
        }

        public string Message
        {
            get { return _text; }
        }

        /// <summary>
        /// No native window belongs to this object; MessageBox.Show creates its own window inside
        /// ShowDialog.
        /// </summary>
        public IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }

        /// <summary>
        /// Returns the fallback answer until ShowDialog has run, and afterwards the last button the
        /// user chose.
        /// </summary>
        public DialogResult DialogResult
        {
            get { return _result; }
        }

        /// <summary>
        /// Blocks until the user closes the box. Trimming is applied only to the shown copy, so
        /// _text and Message keep the full message.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner)
        {
            switch (this._type)
            {
                case MessageBoxSIMType.TextCaptionButtonsIconAndDefaultButton:
                    _result = MessageBox.Show(owner, TrimText(_text), _caption, _buttons, _icon, _defaultButton);
                    break;
                case MessageBoxSIMType.TextCaptionButtonsAndIcon:
                    _result = MessageBox.Show(owner, TrimText(_text), _caption, _buttons, _icon);
                    break;
                case MessageBoxSIMType.TextCaptionAndButtons:
                    _result = MessageBox.Show(owner, TrimText(_text), _caption, _buttons);
                    break;
                case MessageBoxSIMType.TextAndCaption:
                    _result = MessageBox.Show(owner, TrimText(_text), _caption);
                    break;
                default:
                    _result = MessageBox.Show(owner, TrimText(_text));
                    break;
            }
            return _result;
        }

        /// <summary>
        /// Overloads that take defaultResult keep it as the pre-display answer; the others derive
        /// it from the buttons.
        /// </summary>
        public static MessageBoxSIM Create(DialogResult defaultResult, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return new MessageBoxSIM(MessageBoxSIMType.TextCaptionButtonsIconAndDefaultButton, defaultResult, text, caption, buttons, icon, defaultButton);
        }

        public static MessageBoxSIM Create(DialogResult defaultResult, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Button3 is stored but not used, because this type selects an overload with no
            // default-button argument.
            return new MessageBoxSIM(MessageBoxSIMType.TextCaptionButtonsAndIcon, defaultResult, text, caption, buttons, icon, MessageBoxDefaultButton.Button3);
        }

        public static MessageBoxSIM Create(DialogResult defaultResult, string text, string caption, MessageBoxButtons buttons)
        {
            // From here down, the filled-in icon and Button3 values are not forwarded, since the
            // chosen type calls a shorter MessageBox.Show overload.
            return new MessageBoxSIM(MessageBoxSIMType.TextCaptionAndButtons, defaultResult, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button3);
        }

        public static MessageBoxSIM Create(DialogResult defaultResult, string text, string caption)
        {
            return new MessageBoxSIM(MessageBoxSIMType.TextAndCaption, defaultResult, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button3);
        }

        public static MessageBoxSIM Create(DialogResult defaultResult, string text)
        {
            // The null caption is stored, but the text-only call never passes it.
            return new MessageBoxSIM(MessageBoxSIMType.TextOnly, defaultResult, text, null, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button3);
        }

        public static MessageBoxSIM Create(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return new MessageBoxSIM(MessageBoxSIMType.TextCaptionButtonsIconAndDefaultButton, text, caption, buttons, icon, defaultButton);
        }

        public static MessageBoxSIM Create(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return new MessageBoxSIM(MessageBoxSIMType.TextCaptionButtonsAndIcon, text, caption, buttons, icon, MessageBoxDefaultButton.Button3);
        }

        public static MessageBoxSIM Create(string text, string caption, MessageBoxButtons buttons)
        {
            return new MessageBoxSIM(MessageBoxSIMType.TextCaptionAndButtons, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button3);
        }

        public static MessageBoxSIM Create(string text, string caption)
        {
            return new MessageBoxSIM(MessageBoxSIMType.TextAndCaption, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button3);
        }

        /// <summary>
        /// Buttons are recorded as OK, so the derived fallback answer is DialogResult.OK.
        /// </summary>
        public static MessageBoxSIM Create(string text)
        {
            return new MessageBoxSIM(MessageBoxSIMType.TextOnly, text, null, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button3);
        }

        /// <summary>
        /// Maps a button set to the answer reported before display: YesNo gives No; OKCancel,
        /// RetryCancel and YesNoCancel give Cancel; AbortRetryIgnore gives Abort; OK gives OK. Any
        /// other value yields None.
        /// </summary>
        private static DialogResult GetDefaultResult(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    return DialogResult.Abort;
                case MessageBoxButtons.OK:
                    return DialogResult.OK;
                case MessageBoxButtons.OKCancel:
                    return DialogResult.Cancel;
                case MessageBoxButtons.RetryCancel:
                    return DialogResult.Cancel;
                case MessageBoxButtons.YesNo:
                    return DialogResult.No;
                case MessageBoxButtons.YesNoCancel:
                    return DialogResult.Cancel;
                default:
                    return DialogResult.None;
            }
        }
    }
}
