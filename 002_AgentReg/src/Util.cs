/*
 * Declares Win32 messaging helpers and a small event-log writer that masks sensitive strings
 * before writing them. SendMessage and PostMessage are raw user32 imports, and the long run of
 * UInt32 fields supplies the message numbers passed as their Msg argument. IsDebug reads a flag
 * from the local machine registry. SetScrubValue checks that flag, then records a key and its
 * replacement in the shared mScrub table. Log applies every recorded replacement to each message
 * before writing it, so a key must be registered through SetScrubValue before any Log call whose
 * text contains it, or it reaches the event log unmasked.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices; // for dll import
using System.Diagnostics; // for writing to the event log
using Microsoft.Win32;

namespace AgentReg
{
	/// <summary>
	/// Every member is static, so the scrub table and all message numbers are process-wide and
	/// shared by every caller. Being internal, they are reachable only from within this assembly.
	/// </summary>
	internal class Util
	{
		/// <summary>
		/// Per Win32, this call does not return until the target window's procedure has handled
		/// Msg, and the IntPtr result is that procedure's return value, whose meaning depends on
		/// the message. A target owned by a hung thread blocks the caller. wParam and lParam are
		/// passed as raw pointer-sized values, so any buffer they point to must stay valid and
		/// unmoved for the whole call.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// Per Win32, this places the message in the target thread's queue and returns at once,
		/// nonzero on success and zero on failure, surfaced here as an IntPtr. Because the receiver
		/// handles the message later, wParam and lParam must not point at memory the caller frees
		/// or moves after returning.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// The message numbers are public static fields, not const, so they can be reassigned at
		/// runtime and cannot be used as case labels in a switch. The static initializer assigns
		/// them in textual order, which matters for the derived values further down.
		/// </summary>
		public static UInt32 WM_NULL = 0;
		public static UInt32 WM_CREATE = 1;
		public static UInt32 WM_DESTROY = 2;
		public static UInt32 WM_MOVE = 3;
		public static UInt32 WM_SIZE = 5;
		public static UInt32 WM_ACTIVATE = 6;
		public static UInt32 WM_SETFOCUS = 7;
		public static UInt32 WM_KILLFOCUS = 8;
		public static UInt32 WM_ENABLE = 0xA;
		public static UInt32 WM_SETREDRAW = 0xB;
		public static UInt32 WM_SETTEXT = 0xC;
		public static UInt32 WM_GETTEXT = 0xD;
		public static UInt32 WM_GETTEXTLENGTH = 0xE;
		public static UInt32 WM_PAINT = 0xF;
		public static UInt32 WM_CLOSE = 0x10;
		public static UInt32 WM_QUERYENDSESSION = 0x11;
		public static UInt32 WM_QUIT = 0x12;
		public static UInt32 WM_QUERYOPEN = 0x13;
		public static UInt32 WM_ERASEBKGND = 0x14;
		public static UInt32 WM_SYSCOLORCHANGE = 0x15;
		public static UInt32 WM_ENDSESSION = 0x16;
		public static UInt32 WM_SHOWWINDOW = 0x18;
		public static UInt32 WM_CTLCOLOR = 0x19;
		public static UInt32 WM_WININICHANGE = 0x1A;
		public static UInt32 WM_DEVMODECHANGE = 0x1B;
		public static UInt32 WM_ACTIVATEAPP = 0x1C;
		public static UInt32 WM_FONTCHANGE = 0x1D;
		public static UInt32 WM_TIMECHANGE = 0x1E;
		public static UInt32 WM_CANCELMODE = 0x1F;
		public static UInt32 WM_SETCURSOR = 0x20;
		public static UInt32 WM_MOUSEACTIVATE = 0x21;
		public static UInt32 WM_CHILDACTIVATE = 0x22;
		public static UInt32 WM_QUEUESYNC = 0x23;
		public static UInt32 WM_GETMINMAXINFO = 0x24;
		public static UInt32 WM_PAINTICON = 0x26;
		public static UInt32 WM_ICONERASEBKGND = 0x27;
		public static UInt32 WM_NEXTDLGCTL = 0x28;
		public static UInt32 WM_SPOOLERSTATUS = 0x2A;
		public static UInt32 WM_DRAWITEM = 0x2B;
		public static UInt32 WM_MEASUREITEM = 0x2C;
		public static UInt32 WM_DELETEITEM = 0x2D;
		public static UInt32 WM_VKEYTOITEM = 0x2E;
		public static UInt32 WM_CHARTOITEM = 0x2F;
		public static UInt32 WM_SETFONT = 0x30;
		public static UInt32 WM_GETFONT = 0x31;
		public static UInt32 WM_SETHOTKEY = 0x32;
		public static UInt32 WM_GETHOTKEY = 0x33;
		public static UInt32 WM_QUERYDRAGICON = 0x37;
		public static UInt32 WM_COMPAREITEM = 0x39;
		public static UInt32 WM_GETOBJECT = 0x3D;
		public static UInt32 WM_COMPACTING = 0x41;
		public static UInt32 WM_COMMNOTIFY = 0x44;   /* no longer suported */
		public static UInt32 WM_WINDOWPOSCHANGING = 0x46;
		public static UInt32 WM_WINDOWPOSCHANGED = 0x47;
		public static UInt32 WM_POWER = 0x48;
		public static UInt32 WM_COPYGLOBALDATA = 0x49;
		public static UInt32 WM_COPYDATA = 0x4A;
		public static UInt32 WM_CANCELJOURNAL = 0x4B;
		public static UInt32 WM_NOTIFY = 0x4E;
		public static UInt32 WM_INPUTLANGCHANGEREQUEST = 0x50;
		public static UInt32 WM_INPUTLANGCHANGE = 0x51;
		public static UInt32 WM_TCARD = 0x52;
		public static UInt32 WM_HELP = 0x53;
		public static UInt32 WM_USERCHANGED = 0x54;
		public static UInt32 WM_NOTIFYFORMAT = 0x55;
		public static UInt32 WM_CONTEXTMENU = 0x7B;
		public static UInt32 WM_STYLECHANGING = 0x7C;
		public static UInt32 WM_STYLECHANGED = 0x7D;
		public static UInt32 WM_DISPLAYCHANGE = 0x7E;
		public static UInt32 WM_GETICON = 0x7F;
		public static UInt32 WM_SETICON = 0x80;
		public static UInt32 WM_NCCREATE = 0x81;
		public static UInt32 WM_NCDESTROY = 0x82;
		public static UInt32 WM_NCCALCSIZE = 0x83;
		public static UInt32 WM_NCHITTEST = 0x84;
		public static UInt32 WM_NCPAINT = 0x85;
		public static UInt32 WM_NCACTIVATE = 0x86;
		public static UInt32 WM_GETDLGCODE = 0x87;
		public static UInt32 WM_SYNCPAINT = 0x88;
		public static UInt32 WM_NCMOUSEMOVE = 0xA0;
		public static UInt32 WM_NCLBUTTONDOWN = 0xA1;
		public static UInt32 WM_NCLBUTTONUP = 0xA2;
		public static UInt32 WM_NCLBUTTONDBLCLK = 0xA3;
		public static UInt32 WM_NCRBUTTONDOWN = 0xA4;
		public static UInt32 WM_NCRBUTTONUP = 0xA5;
		public static UInt32 WM_NCRBUTTONDBLCLK = 0xA6;
		public static UInt32 WM_NCMBUTTONDOWN = 0xA7;
		public static UInt32 WM_NCMBUTTONUP = 0xA8;
		public static UInt32 WM_NCMBUTTONDBLCLK = 0xA9;

		/// <summary>
		/// The X-button non-client messages start at 0xAB, leaving 0xAA unassigned after the
		/// middle-button group, so these values cannot be computed by adding a fixed offset to the
		/// left-button numbers.
		/// </summary>
		public static UInt32 WM_NCXBUTTONDOWN = 0xAB;
		public static UInt32 WM_NCXBUTTONUP = 0xAC;
		public static UInt32 WM_NCXBUTTONDBLCLK = 0xAD;

		/// <summary>
		/// The scroll bar control messages skip 0xE5, 0xE7 and 0xE8. They sit below WM_KEYFIRST and
		/// outside the keyboard range test.
		/// </summary>
		public static UInt32 SBM_SETPOS = 0xE0; /* not in win3.1 */
		public static UInt32 SBM_GETPOS = 0xE1; /* not in win3.1 */
		public static UInt32 SBM_SETRANGE = 0xE2; /* not in win3.1 */
		public static UInt32 SBM_GETRANGE = 0xE3; /* not in win3.1 */
		public static UInt32 SBM_ENABLE_ARROWS = 0xE4; /* not in win3.1 */
		public static UInt32 SBM_SETRANGEREDRAW = 0xE6; /* not in win3.1 */
		public static UInt32 SBM_SETSCROLLINFO = 0xE9;
		public static UInt32 SBM_GETSCROLLINFO = 0xEA;
		public static UInt32 SBM_GETSCROLLBARINFO = 0xEB;

		public static UInt32 WM_INPUT = 0xFF;

		/// <summary>
		/// WM_KEYFIRST and WM_KEYLAST bracket the keyboard messages inclusively, from 0x100 through
		/// 0x108. A range test such as msg &gt;= WM_KEYFIRST &amp;&amp; msg &lt;= WM_KEYLAST
		/// therefore accepts nine values, starting with WM_KEYDOWN and ending with WM_KEYLAST
		/// itself.
		/// </summary>
		public static UInt32 WM_KEYDOWN = 0x100;
		public static UInt32 WM_KEYFIRST = 0x100;
		public static UInt32 WM_KEYUP = 0x101;
		public static UInt32 WM_CHAR = 0x102;
		public static UInt32 WM_DEADCHAR = 0x103;
		public static UInt32 WM_SYSKEYDOWN = 0x104;
		public static UInt32 WM_SYSKEYUP = 0x105;
		public static UInt32 WM_SYSCHAR = 0x106;
		public static UInt32 WM_SYSDEADCHAR = 0x107;
		public static UInt32 WM_KEYLAST = 0x108;

		public static UInt32 WM_WNT_CONVERTREQUESTEX = 0x109;
		public static UInt32 WM_CONVERTREQUEST = 0x10A;
		public static UInt32 WM_CONVERTRESULT = 0x10B;
		public static UInt32 WM_INTERIM = 0x10C;

		/// <summary>
		/// WM_IME_KEYLAST shares 0x10F with WM_IME_COMPOSITION, so a reverse lookup from number to
		/// name cannot tell the two apart, and a Dictionary keyed on these numbers would throw on
		/// the duplicate.
		/// </summary>
		public static UInt32 WM_IME_STARTCOMPOSITION = 0x10D;
		public static UInt32 WM_IME_ENDCOMPOSITION = 0x10E;
		public static UInt32 WM_IME_COMPOSITION = 0x10F;
		public static UInt32 WM_IME_KEYLAST = 0x10F;

		/// <summary>
		/// WM_INITDIALOG through WM_SYSTIMER form a contiguous run from 0x110 to 0x118, followed by
		/// a gap up to WM_MENUSELECT at 0x11F.
		/// </summary>
		public static UInt32 WM_INITDIALOG = 0x110;
		public static UInt32 WM_COMMAND = 0x111;
		public static UInt32 WM_SYSCOMMAND = 0x112;
		public static UInt32 WM_TIMER = 0x113;
		public static UInt32 WM_HSCROLL = 0x114;
		public static UInt32 WM_VSCROLL = 0x115;
		public static UInt32 WM_INITMENU = 0x116;
		public static UInt32 WM_INITMENUPOPUP = 0x117;
		public static UInt32 WM_SYSTIMER = 0x118;
		public static UInt32 WM_MENUSELECT = 0x11F;
		public static UInt32 WM_MENUCHAR = 0x120;
		public static UInt32 WM_ENTERIDLE = 0x121;
		public static UInt32 WM_MENURBUTTONUP = 0x122;
		public static UInt32 WM_MENUDRAG = 0x123;
		public static UInt32 WM_MENUGETOBJECT = 0x124;
		public static UInt32 WM_UNINITMENUPOPUP = 0x125;
		public static UInt32 WM_MENUCOMMAND = 0x126;
		public static UInt32 WM_CHANGEUISTATE = 0x127;
		public static UInt32 WM_UPDATEUISTATE = 0x128;
		public static UInt32 WM_QUERYUISTATE = 0x129;

		/// <summary>
		/// The control colour messages run from 0x132 to 0x138. Each is reused further down, with
		/// OCMBASE added, to build its OCM_ form.
		/// </summary>
		public static UInt32 WM_CTLCOLORMSGBOX = 0x132;
		public static UInt32 WM_CTLCOLOREDIT = 0x133;
		public static UInt32 WM_CTLCOLORLISTBOX = 0x134;
		public static UInt32 WM_CTLCOLORBTN = 0x135;
		public static UInt32 WM_CTLCOLORDLG = 0x136;
		public static UInt32 WM_CTLCOLORSCROLLBAR = 0x137;
		public static UInt32 WM_CTLCOLORSTATIC = 0x138;

		/// <summary>
		/// WM_MOUSEFIRST equals WM_MOUSEMOVE, and WM_MOUSELAST equals WM_MBUTTONDBLCLK at 0x209. A
		/// FIRST-to-LAST range test therefore covers ten messages and excludes the wheel and
		/// X-button messages that follow.
		/// </summary>
		public static UInt32 WM_MOUSEFIRST = 0x200;
		public static UInt32 WM_MOUSEMOVE = 0x200;
		public static UInt32 WM_LBUTTONDOWN = 0x201;
		public static UInt32 WM_LBUTTONUP = 0x202;
		public static UInt32 WM_LBUTTONDBLCLK = 0x203;
		public static UInt32 WM_RBUTTONDOWN = 0x204;
		public static UInt32 WM_RBUTTONUP = 0x205;
		public static UInt32 WM_RBUTTONDBLCLK = 0x206;
		public static UInt32 WM_MBUTTONDOWN = 0x207;
		public static UInt32 WM_MBUTTONUP = 0x208;
		public static UInt32 WM_MBUTTONDBLCLK = 0x209;
		public static UInt32 WM_MOUSELAST = 0x209;

		/// <summary>
		/// These four messages lie just past WM_MOUSELAST, from 0x20A to 0x20D, so code that wants
		/// them must test these numbers separately from the mouse range.
		/// </summary>
		public static UInt32 WM_MOUSEWHEEL = 0x20A;
		public static UInt32 WM_XBUTTONDOWN = 0x20B;
		public static UInt32 WM_XBUTTONUP = 0x20C;
		public static UInt32 WM_XBUTTONDBLCLK = 0x20D;

		public static UInt32 WM_PARENTNOTIFY = 0x210;
		public static UInt32 WM_ENTERMENULOOP = 0x211;
		public static UInt32 WM_EXITMENULOOP = 0x212;

		public static UInt32 WM_NEXTMENU = 0x213;
		public static UInt32 WM_SIZING = 0x214;
		public static UInt32 WM_CAPTURECHANGED = 0x215;
		public static UInt32 WM_MOVING = 0x216;

		public static UInt32 WM_POWERBROADCAST = 0x218;

		public static UInt32 WM_DEVICECHANGE = 0x219;

		/// <summary>
		/// The MDI messages are contiguous from 0x220 to 0x229 and resume at 0x230 with
		/// WM_MDISETMENU.
		/// </summary>
		public static UInt32 WM_MDICREATE = 0x220;
		public static UInt32 WM_MDIDESTROY = 0x221;
		public static UInt32 WM_MDIACTIVATE = 0x222;
		public static UInt32 WM_MDIRESTORE = 0x223;
		public static UInt32 WM_MDINEXT = 0x224;
		public static UInt32 WM_MDIMAXIMIZE = 0x225;
		public static UInt32 WM_MDITILE = 0x226;
		public static UInt32 WM_MDICASCADE = 0x227;
		public static UInt32 WM_MDIICONARRANGE = 0x228;
		public static UInt32 WM_MDIGETACTIVE = 0x229;


		public static UInt32 WM_MDISETMENU = 0x230;
		public static UInt32 WM_ENTERSIZEMOVE = 0x231;
		public static UInt32 WM_EXITSIZEMOVE = 0x232;
		public static UInt32 WM_DROPFILES = 0x233;
		public static UInt32 WM_MDIREFRESHMENU = 0x234;

		/// <summary>
		/// WM_IMEKEYDOWN and WM_IME_KEYDOWN, and likewise the two KEYUP names, are alternate
		/// spellings with identical values.
		/// </summary>
		public static UInt32 WM_IME_REPORT = 0x280;
		public static UInt32 WM_IME_SETCONTEXT = 0x281;
		public static UInt32 WM_IME_NOTIFY = 0x282;
		public static UInt32 WM_IME_CONTROL = 0x283;
		public static UInt32 WM_IME_COMPOSITIONFULL = 0x284;
		public static UInt32 WM_IME_SELECT = 0x285;
		public static UInt32 WM_IME_CHAR = 0x286;
		public static UInt32 WM_IME_REQUEST = 0x288;
		public static UInt32 WM_IMEKEYDOWN = 0x290;
		public static UInt32 WM_IME_KEYDOWN = 0x290;
		public static UInt32 WM_IMEKEYUP = 0x291;
		public static UInt32 WM_IME_KEYUP = 0x291;

		/// <summary>
		/// The hover and leave messages alternate between non-client and client forms across 0x2A0
		/// to 0x2A3.
		/// </summary>
		public static UInt32 WM_NCMOUSEHOVER = 0x2A0;
		public static UInt32 WM_MOUSEHOVER = 0x2A1;
		public static UInt32 WM_NCMOUSELEAVE = 0x2A2;
		public static UInt32 WM_MOUSELEAVE = 0x2A3;

		/// <summary>
		/// The clipboard, palette and hotkey messages occupy 0x300 to 0x312 without gaps.
		/// </summary>
		public static UInt32 WM_CUT = 0x300;
		public static UInt32 WM_COPY = 0x301;
		public static UInt32 WM_PASTE = 0x302;
		public static UInt32 WM_CLEAR = 0x303;
		public static UInt32 WM_UNDO = 0x304;
		public static UInt32 WM_RENDERFORMAT = 0x305;
		public static UInt32 WM_RENDERALLFORMATS = 0x306;
		public static UInt32 WM_DESTROYCLIPBOARD = 0x307;
		public static UInt32 WM_DRAWCLIPBOARD = 0x308;
		public static UInt32 WM_PAINTCLIPBOARD = 0x309;
		public static UInt32 WM_VSCROLLCLIPBOARD = 0x30A;
		public static UInt32 WM_SIZECLIPBOARD = 0x30B;
		public static UInt32 WM_ASKCBFORMATNAME = 0x30C;
		public static UInt32 WM_CHANGECBCHAIN = 0x30D;
		public static UInt32 WM_HSCROLLCLIPBOARD = 0x30E;
		public static UInt32 WM_QUERYNEWPALETTE = 0x30F;
		public static UInt32 WM_PALETTEISCHANGING = 0x310;
		public static UInt32 WM_PALETTECHANGED = 0x311;
		public static UInt32 WM_HOTKEY = 0x312;

		public static UInt32 WM_PRINT = 0x317;
		public static UInt32 WM_PRINTCLIENT = 0x318;

		public static UInt32 WM_APPCOMMAND = 0x319;

		/// <summary>
		/// These paired FIRST and LAST fields mark reserved ranges rather than single messages. For
		/// example, WM_AFXFIRST to WM_AFXLAST spans 0x360 to 0x37F, which is thirty-two values.
		/// </summary>
		public static UInt32 WM_HANDHELDFIRST = 0x358;
		public static UInt32 WM_HANDHELDLAST = 0x35F;

		public static UInt32 WM_AFXFIRST = 0x360;
		public static UInt32 WM_AFXLAST = 0x37F;

		/// <summary>
		/// The pen messages fall inside the range from WM_PENWINFIRST at 0x380 to WM_PENWINLAST at
		/// 0x38F, and several of their names share a value.
		/// </summary>
		public static UInt32 WM_PENWINFIRST = 0x380;
		public static UInt32 WM_RCRESULT = 0x381;
		public static UInt32 WM_HOOKRCRESULT = 0x382;
		public static UInt32 WM_GLOBALRCCHANGE = 0x383; // obsolete -- use WM_PENMISCINFO
		public static UInt32 WM_PENMISCINFO = 0x383;
		public static UInt32 WM_SKB = 0x384;
		public static UInt32 WM_HEDITCTL = 0x385; // obsolete -- use WM_PENCTL
		public static UInt32 WM_PENCTL = 0x385;
		public static UInt32 WM_PENMISC = 0x386;
		public static UInt32 WM_CTLINIT = 0x387;
		public static UInt32 WM_PENEVENT = 0x388;
		public static UInt32 WM_PENWINLAST = 0x38F;
		/// <summary>
		/// From 0x400 up, the same number belongs to messages of many unrelated control classes,
		/// because Win32 lets each window class define its own messages starting at WM_USER. For
		/// example, 0x401 means PBM_SETRANGE only when sent to a progress bar and TB_ENABLEBUTTON
		/// only when sent to a toolbar, so the receiving window, not the number, decides the
		/// meaning.
		/// </summary>
		public static UInt32 DDM_SETFMT = 0x400;
		public static UInt32 DM_GETDEFID = 0x400;
		public static UInt32 NIN_SELECT = 0x400;
		public static UInt32 TBM_GETPOS = 0x400;
		public static UInt32 WM_PSD_PAGESETUPDLG = 0x400;
		/// <summary>
		/// WM_USER is the base that the later offset fields add to. It must stay declared above
		/// them so the static initializer reads 0x400 rather than the default 0.
		/// </summary>
		public static UInt32 WM_USER = 0x400;
		public static UInt32 CBEM_INSERTITEMA = 0x401;
		public static UInt32 DDM_DRAW = 0x401;
		public static UInt32 DM_SETDEFID = 0x401;
		public static UInt32 HKM_SETHOTKEY = 0x401;
		public static UInt32 PBM_SETRANGE = 0x401;
		public static UInt32 RB_INSERTBANDA = 0x401;
		public static UInt32 SB_SETTEXTA = 0x401;
		public static UInt32 TB_ENABLEBUTTON = 0x401;
		public static UInt32 TBM_GETRANGEMIN = 0x401;
		public static UInt32 TTM_ACTIVATE = 0x401;
		public static UInt32 WM_CHOOSEFONT_GETLOGFONT = 0x401;
		public static UInt32 WM_PSD_FULLPAGERECT = 0x401;
		public static UInt32 CBEM_SETIMAGELIST = 0x402;
		public static UInt32 DDM_CLOSE = 0x402;
		public static UInt32 DM_REPOSITION = 0x402;
		public static UInt32 HKM_GETHOTKEY = 0x402;
		public static UInt32 PBM_SETPOS = 0x402;
		public static UInt32 RB_DELETEBAND = 0x402;
		public static UInt32 SB_GETTEXTA = 0x402;
		public static UInt32 TB_CHECKBUTTON = 0x402;
		public static UInt32 TBM_GETRANGEMAX = 0x402;
		public static UInt32 WM_PSD_MINMARGINRECT = 0x402;
		public static UInt32 CBEM_GETIMAGELIST = 0x403;
		public static UInt32 DDM_BEGIN = 0x403;
		public static UInt32 HKM_SETRULES = 0x403;
		public static UInt32 PBM_DELTAPOS = 0x403;
		public static UInt32 RB_GETBARINFO = 0x403;
		public static UInt32 SB_GETTEXTLENGTHA = 0x403;
		public static UInt32 TBM_GETTIC = 0x403;
		public static UInt32 TB_PRESSBUTTON = 0x403;
		public static UInt32 TTM_SETDELAYTIME = 0x403;
		public static UInt32 WM_PSD_MARGINRECT = 0x403;
		public static UInt32 CBEM_GETITEMA = 0x404;
		public static UInt32 DDM_END = 0x404;
		public static UInt32 PBM_SETSTEP = 0x404;
		public static UInt32 RB_SETBARINFO = 0x404;
		public static UInt32 SB_SETPARTS = 0x404;
		public static UInt32 TB_HIDEBUTTON = 0x404;
		public static UInt32 TBM_SETTIC = 0x404;
		public static UInt32 TTM_ADDTOOLA = 0x404;
		public static UInt32 WM_PSD_GREEKTEXTRECT = 0x404;
		public static UInt32 CBEM_SETITEMA = 0x405;
		public static UInt32 PBM_STEPIT = 0x405;
		public static UInt32 TB_INDETERMINATE = 0x405;
		public static UInt32 TBM_SETPOS = 0x405;
		public static UInt32 TTM_DELTOOLA = 0x405;
		public static UInt32 WM_PSD_ENVSTAMPRECT = 0x405;
		public static UInt32 CBEM_GETCOMBOCONTROL = 0x406;
		public static UInt32 PBM_SETRANGE32 = 0x406;
		public static UInt32 RB_SETBANDINFOA = 0x406;
		public static UInt32 SB_GETPARTS = 0x406;
		public static UInt32 TB_MARKBUTTON = 0x406;
		public static UInt32 TBM_SETRANGE = 0x406;
		public static UInt32 TTM_NEWTOOLRECTA = 0x406;
		public static UInt32 WM_PSD_YAFULLPAGERECT = 0x406;
		public static UInt32 CBEM_GETEDITCONTROL = 0x407;
		public static UInt32 PBM_GETRANGE = 0x407;
		public static UInt32 RB_SETPARENT = 0x407;
		public static UInt32 SB_GETBORDERS = 0x407;
		public static UInt32 TBM_SETRANGEMIN = 0x407;
		public static UInt32 TTM_RELAYEVENT = 0x407;
		public static UInt32 CBEM_SETEXSTYLE = 0x408;
		public static UInt32 PBM_GETPOS = 0x408;
		public static UInt32 RB_HITTEST = 0x408;
		public static UInt32 SB_SETMINHEIGHT = 0x408;
		public static UInt32 TBM_SETRANGEMAX = 0x408;
		public static UInt32 TTM_GETTOOLINFOA = 0x408;
		public static UInt32 CBEM_GETEXSTYLE = 0x409;
		public static UInt32 CBEM_GETEXTENDEDSTYLE = 0x409;
		public static UInt32 PBM_SETBARCOLOR = 0x409;
		public static UInt32 RB_GETRECT = 0x409;
		public static UInt32 SB_SIMPLE = 0x409;
		public static UInt32 TB_ISBUTTONENABLED = 0x409;
		public static UInt32 TBM_CLEARTICS = 0x409;
		public static UInt32 TTM_SETTOOLINFOA = 0x409;
		public static UInt32 CBEM_HASEDITCHANGED = 0x40A;
		public static UInt32 RB_INSERTBANDW = 0x40A;
		public static UInt32 SB_GETRECT = 0x40A;
		public static UInt32 TB_ISBUTTONCHECKED = 0x40A;
		public static UInt32 TBM_SETSEL = 0x40A;
		public static UInt32 TTM_HITTESTA = 0x40A;
		public static UInt32 WIZ_QUERYNUMPAGES = 0x40A;
		public static UInt32 CBEM_INSERTITEMW = 0x40B;
		public static UInt32 RB_SETBANDINFOW = 0x40B;
		public static UInt32 SB_SETTEXTW = 0x40B;
		public static UInt32 TB_ISBUTTONPRESSED = 0x40B;
		public static UInt32 TBM_SETSELSTART = 0x40B;
		public static UInt32 TTM_GETTEXTA = 0x40B;
		public static UInt32 WIZ_NEXT = 0x40B;
		public static UInt32 CBEM_SETITEMW = 0x40C;
		public static UInt32 RB_GETBANDCOUNT = 0x40C;
		public static UInt32 SB_GETTEXTLENGTHW = 0x40C;
		public static UInt32 TB_ISBUTTONHIDDEN = 0x40C;
		public static UInt32 TBM_SETSELEND = 0x40C;
		public static UInt32 TTM_UPDATETIPTEXTA = 0x40C;
		public static UInt32 WIZ_PREV = 0x40C;
		public static UInt32 CBEM_GETITEMW = 0x40D;
		public static UInt32 RB_GETROWCOUNT = 0x40D;
		public static UInt32 SB_GETTEXTW = 0x40D;
		public static UInt32 TB_ISBUTTONINDETERMINATE = 0x40D;
		public static UInt32 TTM_GETTOOLCOUNT = 0x40D;
		public static UInt32 CBEM_SETEXTENDEDSTYLE = 0x40E;
		public static UInt32 RB_GETROWHEIGHT = 0x40E;
		public static UInt32 SB_ISSIMPLE = 0x40E;
		public static UInt32 TB_ISBUTTONHIGHLIGHTED = 0x40E;
		public static UInt32 TBM_GETPTICS = 0x40E;
		public static UInt32 TTM_ENUMTOOLSA = 0x40E;
		public static UInt32 SB_SETICON = 0x40F;
		public static UInt32 TBM_GETTICPOS = 0x40F;
		public static UInt32 TTM_GETCURRENTTOOLA = 0x40F;
		public static UInt32 RB_IDTOINDEX = 0x410;
		public static UInt32 SB_SETTIPTEXTA = 0x410;
		public static UInt32 TBM_GETNUMTICS = 0x410;
		public static UInt32 TTM_WINDOWFROMPOINT = 0x410;
		public static UInt32 RB_GETTOOLTIPS = 0x411;
		public static UInt32 SB_SETTIPTEXTW = 0x411;
		public static UInt32 TBM_GETSELSTART = 0x411;
		public static UInt32 TB_SETSTATE = 0x411;
		public static UInt32 TTM_TRACKACTIVATE = 0x411;
		public static UInt32 RB_SETTOOLTIPS = 0x412;
		public static UInt32 SB_GETTIPTEXTA = 0x412;
		public static UInt32 TB_GETSTATE = 0x412;
		public static UInt32 TBM_GETSELEND = 0x412;
		public static UInt32 TTM_TRACKPOSITION = 0x412;
		public static UInt32 RB_SETBKCOLOR = 0x413;
		public static UInt32 SB_GETTIPTEXTW = 0x413;
		public static UInt32 TB_ADDBITMAP = 0x413;
		public static UInt32 TBM_CLEARSEL = 0x413;
		public static UInt32 TTM_SETTIPBKCOLOR = 0x413;
		public static UInt32 RB_GETBKCOLOR = 0x414;
		public static UInt32 SB_GETICON = 0x414;
		public static UInt32 TB_ADDBUTTONSA = 0x414;
		public static UInt32 TBM_SETTICFREQ = 0x414;
		public static UInt32 TTM_SETTIPTEXTCOLOR = 0x414;
		public static UInt32 RB_SETTEXTCOLOR = 0x415;
		public static UInt32 TB_INSERTBUTTONA = 0x415;
		public static UInt32 TBM_SETPAGESIZE = 0x415;
		public static UInt32 TTM_GETDELAYTIME = 0x415;
		public static UInt32 RB_GETTEXTCOLOR = 0x416;
		public static UInt32 TB_DELETEBUTTON = 0x416;
		public static UInt32 TBM_GETPAGESIZE = 0x416;
		public static UInt32 TTM_GETTIPBKCOLOR = 0x416;
		public static UInt32 RB_SIZETORECT = 0x417;
		public static UInt32 TB_GETBUTTON = 0x417;
		public static UInt32 TBM_SETLINESIZE = 0x417;
		public static UInt32 TTM_GETTIPTEXTCOLOR = 0x417;
		public static UInt32 RB_BEGINDRAG = 0x418;
		public static UInt32 TB_BUTTONCOUNT = 0x418;
		public static UInt32 TBM_GETLINESIZE = 0x418;
		public static UInt32 TTM_SETMAXTIPWIDTH = 0x418;
		public static UInt32 RB_ENDDRAG = 0x419;
		public static UInt32 TB_COMMANDTOINDEX = 0x419;
		public static UInt32 TBM_GETTHUMBRECT = 0x419;
		public static UInt32 TTM_GETMAXTIPWIDTH = 0x419;
		public static UInt32 RB_DRAGMOVE = 0x41A;
		public static UInt32 TBM_GETCHANNELRECT = 0x41A;
		public static UInt32 TB_SAVERESTOREA = 0x41A;
		public static UInt32 TTM_SETMARGIN = 0x41A;
		public static UInt32 RB_GETBARHEIGHT = 0x41B;
		public static UInt32 TB_CUSTOMIZE = 0x41B;
		public static UInt32 TBM_SETTHUMBLENGTH = 0x41B;
		public static UInt32 TTM_GETMARGIN = 0x41B;
		public static UInt32 RB_GETBANDINFOW = 0x41C;
		public static UInt32 TB_ADDSTRINGA = 0x41C;
		public static UInt32 TBM_GETTHUMBLENGTH = 0x41C;
		public static UInt32 TTM_POP = 0x41C;
		public static UInt32 RB_GETBANDINFOA = 0x41D;
		public static UInt32 TB_GETITEMRECT = 0x41D;
		public static UInt32 TBM_SETTOOLTIPS = 0x41D;
		public static UInt32 TTM_UPDATE = 0x41D;
		public static UInt32 RB_MINIMIZEBAND = 0x41E;
		public static UInt32 TB_BUTTONSTRUCTSIZE = 0x41E;
		public static UInt32 TBM_GETTOOLTIPS = 0x41E;
		public static UInt32 TTM_GETBUBBLESIZE = 0x41E;
		public static UInt32 RB_MAXIMIZEBAND = 0x41F;
		public static UInt32 TBM_SETTIPSIDE = 0x41F;
		public static UInt32 TB_SETBUTTONSIZE = 0x41F;
		public static UInt32 TTM_ADJUSTRECT = 0x41F;
		public static UInt32 TBM_SETBUDDY = 0x420;
		public static UInt32 TB_SETBITMAPSIZE = 0x420;
		public static UInt32 TTM_SETTITLEA = 0x420;
		public static UInt32 MSG_FTS_JUMP_VA = 0x421;
		public static UInt32 TB_AUTOSIZE = 0x421;
		public static UInt32 TBM_GETBUDDY = 0x421;
		public static UInt32 TTM_SETTITLEW = 0x421;
		public static UInt32 RB_GETBANDBORDERS = 0x422;
		public static UInt32 MSG_FTS_JUMP_QWORD = 0x423;
		public static UInt32 RB_SHOWBAND = 0x423;
		public static UInt32 TB_GETTOOLTIPS = 0x423;
		public static UInt32 MSG_REINDEX_REQUEST = 0x424;
		public static UInt32 TB_SETTOOLTIPS = 0x424;
		public static UInt32 MSG_FTS_WHERE_IS_IT = 0x425;
		public static UInt32 RB_SETPALETTE = 0x425;
		public static UInt32 TB_SETPARENT = 0x425;
		public static UInt32 RB_GETPALETTE = 0x426;
		public static UInt32 RB_MOVEBAND = 0x427;
		public static UInt32 TB_SETROWS = 0x427;
		public static UInt32 TB_GETROWS = 0x428;
		public static UInt32 TB_GETBITMAPFLAGS = 0x429;
		public static UInt32 TB_SETCMDID = 0x42A;
		public static UInt32 RB_PUSHCHEVRON = 0x42B;
		public static UInt32 TB_CHANGEBITMAP = 0x42B;
		public static UInt32 TB_GETBITMAP = 0x42C;
		public static UInt32 MSG_GET_DEFFONT = 0x42D;
		public static UInt32 TB_GETBUTTONTEXTA = 0x42D;
		public static UInt32 TB_REPLACEBITMAP = 0x42E;
		public static UInt32 TB_SETINDENT = 0x42F;
		public static UInt32 TB_SETIMAGELIST = 0x430;
		public static UInt32 TB_GETIMAGELIST = 0x431;
		public static UInt32 TB_LOADIMAGES = 0x432;
		public static UInt32 TTM_ADDTOOLW = 0x432;
		public static UInt32 TB_GETRECT = 0x433; /* wParam is the Cmd instead of index */
		public static UInt32 TTM_DELTOOLW = 0x433;
		public static UInt32 TB_SETHOTIMAGELIST = 0x434;
		public static UInt32 TTM_NEWTOOLRECTW = 0x434;
		public static UInt32 TB_GETHOTIMAGELIST = 0x435;
		public static UInt32 TTM_GETTOOLINFOW = 0x435;
		public static UInt32 TB_SETDISABLEDIMAGELIST = 0x436;
		public static UInt32 TTM_SETTOOLINFOW = 0x436;
		public static UInt32 TB_GETDISABLEDIMAGELIST = 0x437;
		public static UInt32 TTM_HITTESTW = 0x437;
		public static UInt32 TB_SETSTYLE = 0x438;
		public static UInt32 TTM_GETTEXTW = 0x438;
		public static UInt32 TB_GETSTYLE = 0x439;
		public static UInt32 TTM_UPDATETIPTEXTW = 0x439;
		public static UInt32 TB_GETBUTTONSIZE = 0x43A;
		public static UInt32 TTM_ENUMTOOLSW = 0x43A;
		public static UInt32 TB_SETBUTTONWIDTH = 0x43B;
		public static UInt32 TTM_GETCURRENTTOOLW = 0x43B;
		public static UInt32 TB_SETMAXTEXTROWS = 0x43C;
		public static UInt32 TB_GETTEXTROWS = 0x43D;
		public static UInt32 TB_GETOBJECT = 0x43E; /* wParam == IID, lParam void **ppv */
		public static UInt32 TB_GETBUTTONINFOW = 0x43F;
		public static UInt32 TB_SETBUTTONINFOW = 0x440;
		public static UInt32 TB_GETBUTTONINFOA = 0x441;
		public static UInt32 TB_SETBUTTONINFOA = 0x442;
		public static UInt32 TB_INSERTBUTTONW = 0x443;
		public static UInt32 TB_ADDBUTTONSW = 0x444;
		public static UInt32 TB_HITTEST = 0x445;
		public static UInt32 TB_SETDRAWTEXTFLAGS = 0x446; /* wParam == mask lParam == bit values */
		public static UInt32 TB_GETHOTITEM = 0x447;
		public static UInt32 TB_SETHOTITEM = 0x448;   /* wParam == iHotItem */
		public static UInt32 TB_SETANCHORHIGHLIGHT = 0x449;   /* wParam == TRUE/FALSE */
		public static UInt32 TB_GETANCHORHIGHLIGHT = 0x44A;
		public static UInt32 TB_GETBUTTONTEXTW = 0x44B;
		public static UInt32 TB_SAVERESTOREW = 0x44C;
		public static UInt32 TB_ADDSTRINGW = 0x44D;
		public static UInt32 TB_MAPACCELERATORA = 0x44E;   /* wParam == ich, lParam == cmd */
		public static UInt32 TB_GETINSERTMARK = 0x44F; /* lParam == LPTBINSERTMARK */
		public static UInt32 TB_SETINSERTMARK = 0x450; /* lParam == LPTBINSERTMARK */
		public static UInt32 TB_INSERTMARKHITTEST = 0x451; /* wParam == LPPOINT lParam == LPTBINSERTMARK */
		public static UInt32 TB_MOVEBUTTON = 0x452;
		public static UInt32 TB_GETMAXSIZE = 0x453; /* lParam == LPSIZE */
		public static UInt32 TB_SETEXTENDEDSTYLE = 0x454; /* For comctl32.dll v4.70+ only. Must be sent after TB_BUTTONSTRUCTSIZE. See TBSTYLE_EX_* for valid values. */
		public static UInt32 TB_GETEXTENDEDSTYLE = 0x455; /* For comctl32.dll v4.70+ only */
		public static UInt32 TB_GETPADDING = 0x456;
		public static UInt32 TB_SETPADDING = 0x457;
		public static UInt32 TB_SETINSERTMARKCOLOR = 0x458;
		public static UInt32 TB_GETINSERTMARKCOLOR = 0x459;
		public static UInt32 TB_MAPACCELERATORW = 0x45A;   /* wParam == ich, lParam == cmd */
		public static UInt32 TB_GETSTRINGW = 0x45B;
		public static UInt32 TB_GETSTRINGA = 0x45C;
		public static UInt32 TAPI_REPLY = 0x463;
		public static UInt32 ACM_OPENA = 0x464;
		public static UInt32 BFFM_SETSTATUSTEXTA = 0x464;
		/// <summary>
		/// CDM_FIRST is WM_USER + 100, or 0x464. CDM_LAST further down is WM_USER + 200, or 0x4C8,
		/// so these two fields bound a span of 101 values.
		/// </summary>
		public static UInt32 CDM_FIRST = 0x464;
		public static UInt32 CDM_GETSPEC = 0x464;
		public static UInt32 IPM_CLEARADDRESS = 0x464;
		public static UInt32 WM_CAP_UNICODE_START = 0x464;
		public static UInt32 ACM_PLAY = 0x465;
		public static UInt32 BFFM_ENABLEOK = 0x465;
		public static UInt32 CDM_GETFILEPATH = 0x465;
		public static UInt32 IPM_SETADDRESS = 0x465;
		public static UInt32 PSM_SETCURSEL = 0x465;
		public static UInt32 UDM_SETRANGE = 0x465;
		public static UInt32 WM_CHOOSEFONT_SETLOGFONT = 0x465;
		public static UInt32 ACM_STOP = 0x466;
		public static UInt32 BFFM_SETSELECTIONA = 0x466;
		public static UInt32 CDM_GETFOLDERPATH = 0x466;
		public static UInt32 IPM_GETADDRESS = 0x466;
		public static UInt32 PSM_REMOVEPAGE = 0x466;
		public static UInt32 UDM_GETRANGE = 0x466;
		public static UInt32 WM_CAP_SET_CALLBACK_ERRORW = 0x466;
		public static UInt32 WM_CHOOSEFONT_SETFLAGS = 0x466;
		public static UInt32 ACM_OPENW = 0x467;
		public static UInt32 BFFM_SETSELECTIONW = 0x467;
		public static UInt32 CDM_GETFOLDERIDLIST = 0x467;
		public static UInt32 IPM_SETRANGE = 0x467;
		public static UInt32 PSM_ADDPAGE = 0x467;
		public static UInt32 UDM_SETPOS = 0x467;
		public static UInt32 WM_CAP_SET_CALLBACK_STATUSW = 0x467;
		public static UInt32 BFFM_SETSTATUSTEXTW = 0x468;
		public static UInt32 CDM_SETCONTROLTEXT = 0x468;
		public static UInt32 IPM_SETFOCUS = 0x468;
		public static UInt32 PSM_CHANGED = 0x468;
		public static UInt32 UDM_GETPOS = 0x468;
		public static UInt32 CDM_HIDECONTROL = 0x469;
		public static UInt32 IPM_ISBLANK = 0x469;
		public static UInt32 PSM_RESTARTWINDOWS = 0x469;
		public static UInt32 UDM_SETBUDDY = 0x469;
		public static UInt32 CDM_SETDEFEXT = 0x46A;
		public static UInt32 PSM_REBOOTSYSTEM = 0x46A;
		public static UInt32 UDM_GETBUDDY = 0x46A;
		public static UInt32 PSM_CANCELTOCLOSE = 0x46B;
		public static UInt32 UDM_SETACCEL = 0x46B;
		public static UInt32 EM_CONVPOSITION = 0x46C;
		public static UInt32 PSM_QUERYSIBLINGS = 0x46C;
		public static UInt32 UDM_GETACCEL = 0x46C;
		public static UInt32 MCIWNDM_GETZOOM = 0x46D;
		public static UInt32 PSM_UNCHANGED = 0x46D;
		public static UInt32 UDM_SETBASE = 0x46D;
		public static UInt32 PSM_APPLY = 0x46E;
		public static UInt32 UDM_GETBASE = 0x46E;
		public static UInt32 PSM_SETTITLEA = 0x46F;
		public static UInt32 UDM_SETRANGE32 = 0x46F;
		public static UInt32 PSM_SETWIZBUTTONS = 0x470;
		public static UInt32 UDM_GETRANGE32 = 0x470; /* wParam & lParam are LPINT */
		public static UInt32 WM_CAP_DRIVER_GET_NAMEW = 0x470;
		public static UInt32 PSM_PRESSBUTTON = 0x471;
		public static UInt32 UDM_SETPOS32 = 0x471;
		public static UInt32 WM_CAP_DRIVER_GET_VERSIONW = 0x471;
		public static UInt32 PSM_SETCURSELID = 0x472;
		public static UInt32 UDM_GETPOS32 = 0x472;
		public static UInt32 PSM_SETFINISHTEXTA = 0x473;
		public static UInt32 PSM_GETTABCONTROL = 0x474;
		public static UInt32 PSM_ISDIALOGMESSAGE = 0x475;
		public static UInt32 MCIWNDM_REALIZE = 0x476;
		public static UInt32 PSM_GETCURRENTPAGEHWND = 0x476;
		public static UInt32 MCIWNDM_SETTIMEFORMATA = 0x477;
		public static UInt32 PSM_INSERTPAGE = 0x477;
		public static UInt32 MCIWNDM_GETTIMEFORMATA = 0x478;
		public static UInt32 PSM_SETTITLEW = 0x478;
		public static UInt32 WM_CAP_FILE_SET_CAPTURE_FILEW = 0x478;
		public static UInt32 MCIWNDM_VALIDATEMEDIA = 0x479;
		public static UInt32 PSM_SETFINISHTEXTW = 0x479;
		public static UInt32 WM_CAP_FILE_GET_CAPTURE_FILEW = 0x479;
		public static UInt32 MCIWNDM_PLAYTO = 0x47B;
		public static UInt32 WM_CAP_FILE_SAVEASW = 0x47B;
		public static UInt32 MCIWNDM_GETFILENAMEA = 0x47C;
		public static UInt32 MCIWNDM_GETDEVICEA = 0x47D;
		public static UInt32 PSM_SETHEADERTITLEA = 0x47D;
		public static UInt32 WM_CAP_FILE_SAVEDIBW = 0x47D;
		public static UInt32 MCIWNDM_GETPALETTE = 0x47E;
		public static UInt32 PSM_SETHEADERTITLEW = 0x47E;
		public static UInt32 MCIWNDM_SETPALETTE = 0x47F;
		public static UInt32 PSM_SETHEADERSUBTITLEA = 0x47F;
		public static UInt32 MCIWNDM_GETERRORA = 0x480;
		public static UInt32 PSM_SETHEADERSUBTITLEW = 0x480;
		public static UInt32 PSM_HWNDTOINDEX = 0x481;
		public static UInt32 PSM_INDEXTOHWND = 0x482;
		public static UInt32 MCIWNDM_SETINACTIVETIMER = 0x483;
		public static UInt32 PSM_PAGETOINDEX = 0x483;
		public static UInt32 PSM_INDEXTOPAGE = 0x484;
		public static UInt32 DL_BEGINDRAG = 0x485;
		public static UInt32 MCIWNDM_GETINACTIVETIMER = 0x485;
		public static UInt32 PSM_IDTOINDEX = 0x485;
		public static UInt32 DL_DRAGGING = 0x486;
		public static UInt32 PSM_INDEXTOID = 0x486;
		public static UInt32 DL_DROPPED = 0x487;
		public static UInt32 PSM_GETRESULT = 0x487;
		public static UInt32 DL_CANCELDRAG = 0x488;
		public static UInt32 PSM_RECALCPAGESIZES = 0x488;
		public static UInt32 MCIWNDM_GET_SOURCE = 0x48C;
		public static UInt32 MCIWNDM_PUT_SOURCE = 0x48D;
		public static UInt32 MCIWNDM_GET_DEST = 0x48E;
		public static UInt32 MCIWNDM_PUT_DEST = 0x48F;
		public static UInt32 MCIWNDM_CAN_PLAY = 0x490;
		public static UInt32 MCIWNDM_CAN_WINDOW = 0x491;
		public static UInt32 MCIWNDM_CAN_RECORD = 0x492;
		public static UInt32 MCIWNDM_CAN_SAVE = 0x493;
		public static UInt32 MCIWNDM_CAN_EJECT = 0x494;
		public static UInt32 MCIWNDM_CAN_CONFIG = 0x495;
		/// <summary>
		/// Fields from here on are computed from WM_USER rather than written as literals. For
		/// example, IE_GETINK is 0x400 + 150 = 0x496 and IE_SETINK is 0x497. The sums are fixed
		/// when the class is first initialized and do not follow any later assignment to WM_USER.
		/// </summary>
		public static UInt32 IE_GETINK = (WM_USER + 150);
		public static UInt32 IE_MSGFIRST = (WM_USER + 150);
		public static UInt32 MCIWNDM_PALETTEKICK = (WM_USER + 150);
		public static UInt32 IE_SETINK = (WM_USER + 151);
		public static UInt32 IE_GETPENTIP = (WM_USER + 152);
		public static UInt32 IE_SETPENTIP = (WM_USER + 153);
		public static UInt32 IE_GETERASERTIP = (WM_USER + 154);
		public static UInt32 IE_SETERASERTIP = (WM_USER + 155);
		public static UInt32 IE_GETBKGND = (WM_USER + 156);
		public static UInt32 IE_SETBKGND = (WM_USER + 157);
		public static UInt32 IE_GETGRIDORIGIN = (WM_USER + 158);
		public static UInt32 IE_SETGRIDORIGIN = (WM_USER + 159);
		public static UInt32 IE_GETGRIDPEN = (WM_USER + 160);
		public static UInt32 IE_SETGRIDPEN = (WM_USER + 161);
		public static UInt32 IE_GETGRIDSIZE = (WM_USER + 162);
		public static UInt32 IE_SETGRIDSIZE = (WM_USER + 163);
		public static UInt32 IE_GETMODE = (WM_USER + 164);
		public static UInt32 IE_SETMODE = (WM_USER + 165);
		public static UInt32 IE_GETINKRECT = (WM_USER + 166);
		public static UInt32 WM_CAP_SET_MCI_DEVICEW = (WM_USER + 166);
		public static UInt32 WM_CAP_GET_MCI_DEVICEW = (WM_USER + 167);
		public static UInt32 WM_CAP_PAL_OPENW = (WM_USER + 180);
		public static UInt32 WM_CAP_PAL_SAVEW = (WM_USER + 181);
		public static UInt32 IE_GETAPPDATA = (WM_USER + 184);
		public static UInt32 IE_SETAPPDATA = (WM_USER + 185);
		public static UInt32 IE_GETDRAWOPTS = (WM_USER + 186);
		public static UInt32 IE_SETDRAWOPTS = (WM_USER + 187);
		public static UInt32 IE_GETFORMAT = (WM_USER + 188);
		public static UInt32 IE_SETFORMAT = (WM_USER + 189);
		public static UInt32 IE_GETINKINPUT = (WM_USER + 190);
		public static UInt32 IE_SETINKINPUT = (WM_USER + 191);
		public static UInt32 IE_GETNOTIFY = (WM_USER + 192);
		public static UInt32 IE_SETNOTIFY = (WM_USER + 193);
		public static UInt32 IE_GETRECOG = (WM_USER + 194);
		public static UInt32 IE_SETRECOG = (WM_USER + 195);
		public static UInt32 IE_GETSECURITY = (WM_USER + 196);
		public static UInt32 IE_SETSECURITY = (WM_USER + 197);
		public static UInt32 IE_GETSEL = (WM_USER + 198);
		public static UInt32 IE_SETSEL = (WM_USER + 199);
		public static UInt32 CDM_LAST = (WM_USER + 200);
		public static UInt32 IE_DOCOMMAND = (WM_USER + 200);
		public static UInt32 MCIWNDM_NOTIFYMODE = (WM_USER + 200);
		public static UInt32 IE_GETCOMMAND = (WM_USER + 201);
		public static UInt32 IE_GETCOUNT = (WM_USER + 202);
		public static UInt32 IE_GETGESTURE = (WM_USER + 203);
		public static UInt32 MCIWNDM_NOTIFYMEDIA = (WM_USER + 203);
		public static UInt32 IE_GETMENU = (WM_USER + 204);
		public static UInt32 IE_GETPAINTDC = (WM_USER + 205);
		public static UInt32 MCIWNDM_NOTIFYERROR = (WM_USER + 205);
		public static UInt32 IE_GETPDEVENT = (WM_USER + 206);
		public static UInt32 IE_GETSELCOUNT = (WM_USER + 207);
		public static UInt32 IE_GETSELITEMS = (WM_USER + 208);
		public static UInt32 IE_GETSTYLE = (WM_USER + 209);
		public static UInt32 MCIWNDM_SETTIMEFORMATW = (WM_USER + 219);
		public static UInt32 EM_OUTLINE = (WM_USER + 220);
		public static UInt32 MCIWNDM_GETTIMEFORMATW = (WM_USER + 220);
		public static UInt32 EM_GETSCROLLPOS = (WM_USER + 221);
		public static UInt32 EM_SETSCROLLPOS = (WM_USER + 222);
		public static UInt32 EM_SETFONTSIZE = (WM_USER + 223);
		public static UInt32 MCIWNDM_GETFILENAMEW = (WM_USER + 224);  /* Obsolete: use MCIWNDM_GET_SOURCE UNICODE */
		public static UInt32 MCIWNDM_GETDEVICEW = (WM_USER + 225);
		public static UInt32 MCIWNDM_GETERRORW = (WM_USER + 228);  /* Obsolete: use MCIWNDM_GETERRORA UNICODE */
		/// <summary>
		/// The FM_ values use larger offsets: FM_GETFOCUS is 0x400 + 512 = 0x600, and
		/// FM_GETFILESELLFNW is 0x400 + 533 = 0x615.
		/// </summary>
		public static UInt32 FM_GETFOCUS = (WM_USER + 512);
		public static UInt32 FM_GETDRIVEINFOA = (WM_USER + 513);
		public static UInt32 FM_GETSELCOUNT = (WM_USER + 514);
		public static UInt32 FM_GETSELCOUNTLFN = (WM_USER + 515);
		public static UInt32 FM_GETFILESELA = (WM_USER + 516);
		public static UInt32 FM_GETFILESELLFNA = (WM_USER + 517);
		public static UInt32 FM_REFRESH_WINDOWS = (WM_USER + 518);
		public static UInt32 FM_RELOAD_EXTENSIONS = (WM_USER + 519);
		public static UInt32 FM_GETDRIVEINFOW = (WM_USER + 529);
		public static UInt32 FM_GETFILESELW = (WM_USER + 532);
		public static UInt32 FM_GETFILESELLFNW = (WM_USER + 533);
		public static UInt32 WLX_WM_SAS = (WM_USER + 601);
		/// <summary>
		/// SM_GETSELCOUNT, UM_GETSELCOUNT and WM_CPL_LAUNCH all evaluate to 0x400 + 1000 = 0x7E8.
		/// This is another case where only the receiving window tells the messages apart.
		/// </summary>
		public static UInt32 SM_GETSELCOUNT = (WM_USER + 1000);
		public static UInt32 UM_GETSELCOUNT = (WM_USER + 1000);
		public static UInt32 WM_CPL_LAUNCH = (WM_USER + 1000);
		public static UInt32 SM_GETSERVERSELA = (WM_USER + 1001);
		public static UInt32 UM_GETUSERSELA = (WM_USER + 1001);
		public static UInt32 WM_CPL_LAUNCHED = (WM_USER + 1001);
		public static UInt32 SM_GETSERVERSELW = (WM_USER + 1002);
		public static UInt32 UM_GETUSERSELW = (WM_USER + 1002);
		public static UInt32 SM_GETCURFOCUSA = (WM_USER + 1003);
		public static UInt32 UM_GETGROUPSELA = (WM_USER + 1003);
		public static UInt32 SM_GETCURFOCUSW = (WM_USER + 1004);
		public static UInt32 UM_GETGROUPSELW = (WM_USER + 1004);
		public static UInt32 SM_GETOPTIONS = (WM_USER + 1005);
		public static UInt32 UM_GETCURFOCUSA = (WM_USER + 1005);
		public static UInt32 UM_GETCURFOCUSW = (WM_USER + 1006);
		public static UInt32 UM_GETOPTIONS = (WM_USER + 1007);
		public static UInt32 UM_GETOPTIONS2 = (WM_USER + 1008);
		public static UInt32 OCMBASE = 0x2000;   /* OCM is for reflecting msg from parent to child */
		/// <summary>
		/// Each OCM_ value is OCMBASE plus the matching WM_ number, and the initializer reads both
		/// fields in declaration order. For example, OCM_CTLCOLOR becomes 0x2000 + 0x19 = 0x2019
		/// and OCM_COMMAND becomes 0x2000 + 0x111 = 0x2111. Moving one of these lines above a field
		/// it adds would make it read that field's default of 0.
		/// </summary>
		public static UInt32 OCM_CTLCOLOR = (OCMBASE + WM_CTLCOLOR);
		public static UInt32 OCM_DRAWITEM = (OCMBASE + WM_DRAWITEM);
		public static UInt32 OCM_MEASUREITEM = (OCMBASE + WM_MEASUREITEM);
		public static UInt32 OCM_DELETEITEM = (OCMBASE + WM_DELETEITEM);
		public static UInt32 OCM_VKEYTOITEM = (OCMBASE + WM_VKEYTOITEM);
		public static UInt32 OCM_CHARTOITEM = (OCMBASE + WM_CHARTOITEM);
		public static UInt32 OCM_COMPAREITEM = (OCMBASE + WM_COMPAREITEM);
		public static UInt32 OCM_NOTIFY = (OCMBASE + WM_NOTIFY);
		public static UInt32 OCM_COMMAND = (OCMBASE + WM_COMMAND);
		public static UInt32 OCM_HSCROLL = (OCMBASE + WM_HSCROLL);
		public static UInt32 OCM_VSCROLL = (OCMBASE + WM_VSCROLL);
		public static UInt32 OCM_CTLCOLORMSGBOX = (OCMBASE + WM_CTLCOLORMSGBOX);
		public static UInt32 OCM_CTLCOLOREDIT = (OCMBASE + WM_CTLCOLOREDIT);
		public static UInt32 OCM_CTLCOLORLISTBOX = (OCMBASE + WM_CTLCOLORLISTBOX);
		public static UInt32 OCM_CTLCOLORBTN = (OCMBASE + WM_CTLCOLORBTN);
		public static UInt32 OCM_CTLCOLORDLG = (OCMBASE + WM_CTLCOLORDLG);
		public static UInt32 OCM_CTLCOLORSCROLLBAR = (OCMBASE + WM_CTLCOLORSCROLLBAR);
		public static UInt32 OCM_CTLCOLORSTATIC = (OCMBASE + WM_CTLCOLORSTATIC);
		public static UInt32 OCM_PARENTNOTIFY = (OCMBASE + WM_PARENTNOTIFY);
		/// <summary>
		/// WM_APP begins the 0x8000 to 0xBFFF range that Win32 leaves for messages private to an
		/// application. The WM_APP_ values below therefore carry only the meanings given to them by
		/// the windows that exchange them.
		/// </summary>
		public static UInt32 WM_APP = 0x8000;

		/// <summary>
		/// These are consecutive offsets from WM_APP: WM_APP_OVERWRITE is 0x8000 + 12 = 0x800C, and
		/// WM_APP_FINISHED is 0x8000 + 18 = 0x8012. Another private message given one of these
		/// numbers would be indistinguishable from it at the receiver.
		/// </summary>
		public static UInt32 WM_APP_OVERWRITE = (WM_APP + 12);
		public static UInt32 WM_APP_USERNAME = (WM_APP + 13);
		public static UInt32 WM_APP_PASSWORD = (WM_APP + 14);
		public static UInt32 WM_APP_PASSWORD_ENTER = (WM_APP + 15);
		public static UInt32 WM_APP_PASSCODE = (WM_APP + 16);
		public static UInt32 WM_APP_PASSCODE_ENTER = (WM_APP + 17);
		public static UInt32 WM_APP_FINISHED = (WM_APP + 18);
		/// <summary>
		/// This value is written as a literal rather than as an offset. 0x8100 equals WM_APP + 256,
		/// well clear of the 0x800C to 0x8012 block above.
		/// </summary>
		public static UInt32 WM_APP_DISPLAY = 0x8100;

		public static UInt32 WM_RASDIALEVENT = 0xCCCD;

		/// <summary>
		/// Maps each sensitive substring to the text Log writes in its place. SetScrubValue adds
		/// entries and nothing in this class removes them, so a key stays masked for the life of
		/// the process. The dictionary is shared static state with no lock around it, so concurrent
		/// SetScrubValue and Log calls on different threads are not coordinated.
		/// </summary>
		public static Dictionary<string, string> mScrub = new Dictionary<string, string>();

		/// <summary>
		/// Returns true only when the Debug value under a fixed key in HKEY_LOCAL_MACHINE,
		/// converted with ToString, exactly matches one of the accepted spellings below. Every
		/// other outcome, including any exception, yields false. The registry is read again on each
		/// call, so every SetScrubValue call costs one registry open.
		/// </summary>
		public static bool IsDebug()
		{
			// Holds the text of whichever exception was caught. It is only filled in the catch
			// blocks, since the normal paths return from inside the try.
			string ex = "";
			try
			{
				object val;
				// The key is opened read-only. If the key does not exist, OpenSubKey returns null
				// and the GetValue call throws NullReferenceException; that lands in the first
				// catch, writes an event-log entry and returns false. A missing key therefore
				// turns debug off and also logs an entry.
				using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Gallerel\CloudBackup", false))
					val = rk.GetValue("Debug");
				// A missing Debug value makes GetValue return null, so the method falls through to
				// false without writing anything, unlike a missing key.
				if (val != null)
				{
					string s = val.ToString();
					if (!String.IsNullOrEmpty(s))
					{
						// The match is exact and case-sensitive against eight spellings. A DWORD
						// value of 1 converts to "1" and passes, while "tRue", " 1" or a DWORD
						// value of 2 all give false.
						if (s == "true" || s == "TRUE" || s == "True" || s == "t" || s == "T" || s == ".T." || s == ".t." || s == "1")
						{
							return true;
						}
					}
				}
				// Reached when the value is absent, empty, or matches none of the accepted
				// spellings.
				return false;
			}
			catch (NullReferenceException errval)
			{ ex = "Null reg reference: " + errval; }
			catch (ArgumentNullException errval)
			{ ex = "Argument reg null: " + errval; }
			catch (ObjectDisposedException errval)
			{ ex = "Object reg disposed: " + errval; }
			catch (System.Security.SecurityException errval)
			{ ex = "System reg security: " + errval; }
			catch (System.IO.IOException errval)
			{ ex = "I/O reg: " + errval; }
			catch (UnauthorizedAccessException errval)
			{ ex = "Unauthorized reg access: " + errval; }
			catch (FormatException errval)
			{ ex = "format reg: " + errval; }
			catch (Exception errval)
			{ ex = "reg unknown: " + errval; }
			// Reached only after a catch, and the message includes the exception's full ToString
			// text. It uses the same source name as Log but is written directly rather than
			// through Log, so no mScrub replacement is applied to it. If this write itself throws,
			// the exception leaves IsDebug.
			EventLog.WriteEntry("Driveclient Registration", ex);
			return false;
		}
		/// <summary>
		/// Registers key as a string to mask in later Log output. A null or empty key does nothing
		/// beyond the debug check. Otherwise the mask is value when one is given, and is otherwise
		/// built from the key. The confirmation message then shows the mask, not the key.
		/// </summary>
		public static void SetScrubValue(string key, string value)
		{
			// Debug mode scrubs too, so that no key reaches the event log; this message names none.
			if (IsDebug())
			{
				// Written through Log, so keys registered earlier are already masked in this line.
				// Registration then proceeds exactly as it would outside debug mode.
				Log("Debug mode; scrubbing anyway");
			}
			// This guard keeps null keys away from Dictionary.Add, which throws on null, and empty
			// keys away from string.Replace in Log, which throws on an empty search string. As a
			// result, no stored entry can make Log fail in either way.
			if (!String.IsNullOrEmpty(key))
			{
				// This default mask is used when no value is supplied and the key is three
				// characters or shorter, so a short key reveals none of its characters.
				string sub = "...";
				if (String.IsNullOrEmpty(value))
				{
					// Only keys longer than three characters keep their first and last characters.
					// For example, the key "secret42" gets the mask "s...2", while "abc" keeps
					// "...".
					if (key.Length > 3)
					{
						sub = key.Substring(0, 1) + "..." + key.Substring(key.Length - 1, 1);
					}
				}
				else
				{
					// A supplied value is used verbatim as the mask, so whatever it contains is
					// exactly what Log writes in place of the key.
					sub = value;
				}
				// Add throws ArgumentException when the key is already registered. A second
				// registration of the same key therefore fails, keeps the first mask, skips the
				// confirmation line, and lets the exception reach the caller.
				mScrub.Add(key, sub);
				// This runs after the Add, so the line passes through the full scrub table,
				// including the entry just added.
				Log("scrubbing: " + sub);
			}
		}
		/// <summary>
		/// Masks message, then writes it as a single event-log entry under a fixed source name.
		/// Each registered key is replaced by its mask in turn before the write.
		/// </summary>
		public static void Log(string message)
		{
			// Replacements run one after another over the text already changed, so a later key can
			// match inside an earlier mask. For example, with "secret42" mapped to "s...2",
			// Log("pw=secret42") writes "pw=s...2". With an empty table, the message is written
			// unchanged.
			foreach (KeyValuePair<string, string> kvp in mScrub)
			{
				// string.Replace is ordinal and case-sensitive, so "SECRET42" is not masked by a
				// "secret42" entry. A null message throws NullReferenceException here as soon as
				// the table holds any entry.
				message = message.Replace(kvp.Key, kvp.Value);
			}
			// This overload writes an Information entry. If the source cannot be used or created
			// under the running account, the call throws, and the exception reaches the caller
			// because Log catches nothing.
			EventLog.WriteEntry("Driveclient Registration", message);
		}
	}
}
