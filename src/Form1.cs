/*
 * Runs the main window of an outline notebook. The left pane shows one row per visible outline
 * item: a status label (m_btOpen), a heading label (m_lbLine), and one editable heading box
 * (m_txLine) laid over the cursor row. The right pane (m_txText) edits the same item's text. Item
 * data, cursor row, scroll state and flags live in the shared Ar object m_ar; handlers change m_ar
 * and call Invalidate, and Form1_Paint then places every control from it. Scrolling sets
 * vScrollBar1.Value and m_ar.m_scrollbarValue, and Form1_Paint adds their difference to the cursor
 * row. Window geometry, print options, fonts and MRU lists are read from the current user's
 * registry at start and written back once before the window closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace e_NoteBook
{
    /// <summary>
    /// Holds every control of the window and all their handlers; Main starts one instance per
    /// process only when it obtains the named mutex.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
		/// <summary>
		/// Positions of the buttons in toolBar1.Buttons, in the same order as the AddRange list in
		/// InitializeComponent. toolBar1_ButtonClick switches on the clicked button's position, so
		/// adding or reordering a button needs this enum changed to match. Tool (9) is the
		/// toolBarButtonLink drop-down.
		/// </summary>
		public enum m_toolbarImageEnum
		{
			New		= 0,
			Open	= 1,
			Mru		= 2,
			Save	= 3,
			Name	= 4,
			Backup	= 5,
			Print	= 6,
			Find	= 7,
			Calendar= 8,
			Tool	= 9,
			Font	= 10,
			Shrink	= 11,
			Split	= 12,
			Help	= 13,
			Exit	= 14
		}
        #region メンバ変数の宣言

		/// <summary>
		/// Product strings shown by menuItemHelpVersion_Click in the version dialog;
		/// m_productHelpName is the notebook file that toolBarHelp_ClickSub opens from the
		/// executable's folder.
		/// </summary>
		public const string	m_productName		= "ｅ－ＮｏｔｅＢｏｏｋ";
		public const string	m_productVersion	= "Ｖｅｒｓｉｏｎ\u3000３．３";
		public const string	m_productCopyright	= "Ｃｏｐｙｒｉｇｈｔ（Ｃ）２００４－２０１６\u3000有限会社山陽堂";
		public const string	m_productHelpName  	= "e-NoteBook操作解説書.enb";

		/// <summary>
		/// Subkey under HKEY_CURRENT_USER. GetRegistryValues creates it when missing, and
		/// PutRegistryValues writes only when it can open it for writing.
		/// </summary>
		public const string	m_registryName		= @"Software\ixnoria\e-NoteBook";//ユニークであることが条件

		/// <summary>
		/// Private clipboard format for copied outline items. contextMenuBtOpen_Popup and
		/// menuItemBtOpenPaste_Click look for an EnbMyNewObject under this name, so plain text on
		/// the clipboard never enables the outline paste.
		/// </summary>
		private System.Windows.Forms.DataFormats.Format myFormat = DataFormats.GetFormat("ENoteBook");
		/// <summary>
		/// Name of the mutex Main creates; a second process that finds the name already owned shows
		/// a warning and exits without opening a window.
		/// </summary>
		private const string APPNAME = "e-NoteBook"; //複数インストールするにはユニークにしてください
		/// <summary>
		/// Value names under m_registryName. Options are stored as 0 or 1, and font sizes as points
		/// times 100, so integers are enough for every value.
		/// </summary>
		private const string	m_leftKey			= "left";
		private const string	m_topKey			= "top";
		private const string	m_widthKey			= "width";
		private const string	m_heightKey			= "height";
		private const string	m_stateKey			= "state";
		private const string	m_splitKey			= "split";
		private const string	m_marginsLeftKey	= "marginsLeft";
		private const string	m_marginsTopKey		= "marginsTop";
		private const string	m_marginsRightKey	= "marginsRight";
		private const string	m_marginsBottomKey	= "marginsBottom";
		private const string	m_numberOptionKey	= "numberOption";
		private const string	m_buttonOptionKey	= "buttonOption";
		private const string	m_englishOptionKey	= "englishOption";
		private const string	m_printBunsyoOptionKey	= "printBunsyoOption";
		private const string	m_noPrintContentsOptionKey	= "noPrintContentsOption";
		private const string	m_closeForwardOptionKey	= "closeForwardOption";
		private const string	m_fontNameKey		= "fontName";
		private const string	m_fontSizeKey		= "fontSize";
		private const string	m_printFontNameKey	= "printFontName";
		private const string	m_printFontSizeKey	= "printFontSize";
		private const string	m_stringKey			= "string";
		private const string	m_numberKey			= "number";
		/// <summary>
		/// These three values hold a date that GetRegistryValues writes on first run; a year of 1,
		/// the default when the value is absent, means no date has been stored yet.
		/// </summary>
		private const string	m_yearKey			= "year30";
		private const string	m_monthKey			= "month30";
		private const string	m_dayKey			= "day30";

		/// <summary>
		/// Container that owns the image lists and context menus created in InitializeComponent;
		/// Dispose disposes it.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel				panel1;
		private System.Windows.Forms.Panel				panel2;
		private System.Windows.Forms.Splitter			splitter1;
		private System.Windows.Forms.OpenFileDialog		openFileDialog1;
		private System.Windows.Forms.SaveFileDialog		saveFileDialog1;
		private System.Windows.Forms.OpenFileDialog		openFileDialogLink;

		private System.Drawing.Printing.PageSettings	storedPageSettings;
		
		private System.Windows.Forms.ImageList			imageListToolBar;
		private System.Windows.Forms.ImageList			imageListButton;

		private System.Windows.Forms.ToolBar			toolBar1;
		private System.Windows.Forms.ToolBarButton		toolBarButtonNew;
		private System.Windows.Forms.ToolBarButton		toolBarButtonOpen;
		private System.Windows.Forms.ToolBarButton		toolBarButtonSave;
		private System.Windows.Forms.ToolBarButton		toolBarButtonName;
		private System.Windows.Forms.ToolBarButton		toolBarButtonBackup;
		private System.Windows.Forms.ToolBarButton		toolBarButtonPrint;
		private System.Windows.Forms.ToolBarButton		toolBarButtonFind;
		private System.Windows.Forms.ToolBarButton		toolBarButtonMru;
		private System.Windows.Forms.ToolBarButton		toolBarButtonSplit;
		private System.Windows.Forms.ToolBarButton		toolBarButtonCalendar;
		private System.Windows.Forms.ToolBarButton		toolBarButtonTool;
		private System.Windows.Forms.ToolBarButton		toolBarButtonFont;
		private System.Windows.Forms.ToolBarButton		toolBarButtonHelp;
		private System.Windows.Forms.ToolBarButton		toolBarButtonExit;
		
		private System.Windows.Forms.ContextMenu		contextMenuPrint;
		private System.Windows.Forms.MenuItem			menuItemPrintPrint;
		private System.Windows.Forms.MenuItem			menuItemPrintPrintPreview;
		private System.Windows.Forms.MenuItem			menuItemPrintPageSetup;
		private System.Windows.Forms.MenuItem			menuItemPrintFont;
		private System.Windows.Forms.MenuItem			menuItemPrintFile;
		private System.Windows.Forms.MenuItem			menuItemPrintSeparator1;
		private System.Windows.Forms.MenuItem			menuItemPrintNumberOption;
		private System.Windows.Forms.MenuItem			menuItemPrintButtonOption;
		private System.Windows.Forms.MenuItem			menuItemPrintEnglishOption;
		private System.Windows.Forms.ContextMenu		contextMenuMru;
		/// <summary>
		/// Thirty menu items created once in the constructor and reused on every popup.
		/// contextMenuMru_Popup indexes this array by MRU position, so it relies on the MRU list
		/// holding at most 30 entries.
		/// </summary>
		private MenuItem[] menuItemFileMru  = new MenuItem[30];
		private System.Windows.Forms.ContextMenu		contextMenuCalendar;
		/// <summary>
		/// Reused calendar menu items, one per slot up to EnbCalendar.m_maxUb, indexed the same way
		/// by contextMenuCalendar_Popup.
		/// </summary>
		private MenuItem[] menuItemFileCalendar  = new MenuItem[EnbCalendar.m_maxUb+1];
		private System.Windows.Forms.ContextMenu		contextMenuHelp;
		private System.Windows.Forms.MenuItem			menuItemHelpDocument;
		private System.Windows.Forms.MenuItem			menuItemHelpVersion;

		/// <summary>
		/// Layout rectangles recomputed on every paint. m_r is panel1's area shrunk by m_ar.m_delta
		/// on each side; the others bound the text box, the status-label column, the heading-label
		/// column and the scroll bar.
		/// </summary>
		private System.Drawing.Rectangle m_r				= new System.Drawing.Rectangle();
		private System.Drawing.Rectangle m_txTextRect		= new System.Drawing.Rectangle();
		private System.Drawing.Rectangle m_btOpenRect		= new System.Drawing.Rectangle();
		private System.Drawing.Rectangle m_lbLineRect		= new System.Drawing.Rectangle();
		private System.Drawing.Rectangle m_vScrollBarRect	= new System.Drawing.Rectangle();

		/// <summary>
		/// m_txText edits the cursor item in panel2; m_txLine edits the same item's heading over
		/// the cursor row in panel1. Their TextChanged handlers copy each one's text into the
		/// other, and m_txLine's handler also writes it into m_ar.
		/// </summary>
		private System.Windows.Forms.RichTextBox m_txText	= new System.Windows.Forms.RichTextBox();
		private System.Windows.Forms.RichTextBox m_txLine	= new System.Windows.Forms.RichTextBox();
		private System.Windows.Forms.VScrollBar vScrollBar1	= new System.Windows.Forms.VScrollBar();
		/// <summary>
		/// Filler panel placed to the right of the scroll bar inside panel1.
		/// </summary>
		private System.Windows.Forms.Panel panel3			= new System.Windows.Forms.Panel();

		/// <summary>
		/// One status label and one heading label per screen row, rows 0 to Ar.m_maxTxLineUb.
		/// Form1_Paint places rows up to m_ar.m_txLineUb and shrinks the rest to zero size.
		/// </summary>
		private System.Windows.Forms.Label[] m_btOpen		= new System.Windows.Forms.Label[Ar.m_maxTxLineUb+1];
		private System.Windows.Forms.Label[] m_lbLine		= new System.Windows.Forms.Label[Ar.m_maxTxLineUb+1];
		private System.Windows.Forms.MonthCalendar monthCalendar1;
		
		/// <summary>
		/// Delegates kept in fields so Form1_Paint can detach them while it sets control text and
		/// reattach them afterwards; otherwise the paint itself would trigger a write back into
		/// m_ar.
		/// </summary>
		private System.EventHandler				m_txText_TextChangedEventHandler;
		private System.EventHandler				m_txLine_TextChangedEventHandler;
		private System.Windows.Forms.MouseEventHandler
												m_txLine_MouseDownMouseEventHandler;

		// e-NoteBook
		private Ar								m_ar						= new Ar();

		private System.Windows.Forms.ToolBarButton toolBarButtonShrink;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemPrintHelp;
		private System.Windows.Forms.ContextMenuStrip contextMenuTxText;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextUndo;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextRedo;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextCut;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextCopy;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextPaste;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextSelectAll;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextPrint;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextPrintPreview;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxTextHelp;
		private System.Windows.Forms.ContextMenuStrip contextMenuTxLine;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxLineUndo;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxLineRedo;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxLineCut;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxLineCopy;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxLinePaste;
		private System.Windows.Forms.ToolStripMenuItem menuItemTxLineDateTime;
		private System.Windows.Forms.MenuItem menuItemPrintBunsyoOption;
		private System.Windows.Forms.MenuItem menuItemNoPrintContentsOption;
		private System.Windows.Forms.ContextMenu contextMenuTool;
		private System.Windows.Forms.MenuItem menuItemLink;
		private System.Windows.Forms.MenuItem menuItemNikki;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.ToolBarButton toolBarButtonLink;
		private System.Windows.Forms.ContextMenu contextMenuShrink;
		private System.Windows.Forms.MenuItem menuItemCloseForward;
		private System.Windows.Forms.ContextMenuStrip contextMenuBtOpen;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenUndo;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenRedo;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenCut;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenCopy;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenPaste;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenDelete;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenAdd;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenNewChild;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenComplete;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenCancel;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenEmergency;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenQuestion;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenNone;
		private System.Windows.Forms.ToolStripMenuItem menuItemBtOpenClear;
		/// <summary>
		/// Held by Main for the whole of Application.Run and released when the window's message
		/// loop ends.
		/// </summary>
		private static Mutex mutex;


		#endregion

		#region ツールバーのイベントハンドラ
		/// <summary>
		/// Maps the clicked button's position in toolBar1.Buttons to m_toolbarImageEnum. Find and
		/// Calendar return before the final Invalidate; every other case ends with a repaint.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			switch(toolBar1.Buttons.IndexOf(e.Button))
			{
				case (int)m_toolbarImageEnum.New:

					// Starts a new document after the unsaved-changes prompt, the same path as
					// Ctrl+N.
					toolBarFileNew_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Open:

					// An empty name makes toolBarFileOpen_ClickSub show the open dialog.
					toolBarFileOpen_ClickSub("");
					break;

				case (int)m_toolbarImageEnum.Mru:
				
					toolBarMru_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Save:
				
					toolBarFileSave_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Name:
				
					toolBarFileName_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Backup:
				
					toolBarBackup_ClickSub();
					break;
				
				case (int)m_toolbarImageEnum.Print:
				
					toolBarPrint_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Find:
				
					toolBarFind_ClickSub();
					return;

				case (int)m_toolbarImageEnum.Shrink:
				
					toolBarShrink_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Split:
				
					toolBarSplit_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Calendar:
				
					// AddNow puts the current time at the top of the calendar list, so entry 0
					// pasted next is the current time; F7 in CommonTextKeyDown does the same.
					m_ar.m_calendar.AddNow();
					toolBarCalendar_ClickSub(0);
					return;

				case (int)m_toolbarImageEnum.Tool:
				
					// The Tool button itself does nothing but tell the user to use its drop-down
					// arrow, where the link and diary commands live.
					MessageBox.Show("プルダウンメニューをご使用ください。");
					break;

				case (int)m_toolbarImageEnum.Font:
				
					toolBarFont_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Help:
				
					toolBarHelp_ClickSub();
					break;

				case (int)m_toolbarImageEnum.Exit:
				
					toolBarExit_ClickSub();
					break;
			}
			this.Invalidate();
		}
		#endregion

		/// <summary>
		/// Builds the toolbar, its drop-down menus, the three context menus, the two docked panels
		/// with the splitter, and the hidden calendar, and wires their events. The AddRange order
		/// of toolBar1's buttons must match m_toolbarImageEnum. imageListButton holds the status
		/// images that Form1_Paint picks by Ar.m_buttonImageEnum. KeyPreview is set so
		/// Form1_KeyDown sees keys before the focused control does.
		/// </summary>
		private void InitializeComponent()
		{
			// ToolBar
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.imageListButton = new System.Windows.Forms.ImageList(this.components);
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButtonNew = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonOpen = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonMru = new System.Windows.Forms.ToolBarButton();
			this.contextMenuMru = new System.Windows.Forms.ContextMenu();
			this.toolBarButtonSave = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonName = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonBackup = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPrint = new System.Windows.Forms.ToolBarButton();
			this.contextMenuPrint = new System.Windows.Forms.ContextMenu();
			this.menuItemPrintPrint = new System.Windows.Forms.MenuItem();
			this.menuItemPrintPrintPreview = new System.Windows.Forms.MenuItem();
			this.menuItemPrintPageSetup = new System.Windows.Forms.MenuItem();
			this.menuItemPrintFont = new System.Windows.Forms.MenuItem();
			this.menuItemPrintFile = new System.Windows.Forms.MenuItem();
			this.menuItemPrintSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemPrintNumberOption = new System.Windows.Forms.MenuItem();
			this.menuItemPrintButtonOption = new System.Windows.Forms.MenuItem();
			this.menuItemPrintEnglishOption = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemPrintBunsyoOption = new System.Windows.Forms.MenuItem();
			this.menuItemNoPrintContentsOption = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemPrintHelp = new System.Windows.Forms.MenuItem();
			this.toolBarButtonFind = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonCalendar = new System.Windows.Forms.ToolBarButton();
			this.contextMenuCalendar = new System.Windows.Forms.ContextMenu();
			this.toolBarButtonLink = new System.Windows.Forms.ToolBarButton();
			this.contextMenuTool = new System.Windows.Forms.ContextMenu();
			this.menuItemLink = new System.Windows.Forms.MenuItem();
			this.menuItemNikki = new System.Windows.Forms.MenuItem();
			this.toolBarButtonFont = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonShrink = new System.Windows.Forms.ToolBarButton();
			this.contextMenuShrink = new System.Windows.Forms.ContextMenu();
			this.menuItemCloseForward = new System.Windows.Forms.MenuItem();
			this.toolBarButtonSplit = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonHelp = new System.Windows.Forms.ToolBarButton();
			this.contextMenuHelp = new System.Windows.Forms.ContextMenu();
			this.menuItemHelpDocument = new System.Windows.Forms.MenuItem();
			this.menuItemHelpVersion = new System.Windows.Forms.MenuItem();
			this.toolBarButtonExit = new System.Windows.Forms.ToolBarButton();
			this.imageListToolBar = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.monthCalendar1 = new System.Windows.Forms.MonthCalendar();
			this.panel2 = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.openFileDialogLink = new System.Windows.Forms.OpenFileDialog();
			this.contextMenuTxText = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemTxTextUndo = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxTextRedo = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxTextCut = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxTextCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxTextPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxTextSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxTextPrint = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxTextPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemTxTextHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuTxLine = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemTxLineUndo = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxLineRedo = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxLineCut = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxLineCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxLinePaste = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTxLineDateTime = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuBtOpen = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemBtOpenUndo = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenRedo = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenCut = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenAdd = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenNewChild = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemBtOpenComplete = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenCancel = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenEmergency = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenQuestion = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenNone = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemBtOpenClear = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1.SuspendLayout();
			this.contextMenuTxText.SuspendLayout();
			this.contextMenuTxLine.SuspendLayout();
			this.contextMenuBtOpen.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageListButton
			// 
			this.imageListButton.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButton.ImageStream")));
			this.imageListButton.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListButton.Images.SetKeyName(0, "");
			this.imageListButton.Images.SetKeyName(1, "");
			this.imageListButton.Images.SetKeyName(2, "");
			this.imageListButton.Images.SetKeyName(3, "");
			this.imageListButton.Images.SetKeyName(4, "");
			this.imageListButton.Images.SetKeyName(5, "");
			this.imageListButton.Images.SetKeyName(6, "");
			this.imageListButton.Images.SetKeyName(7, "");
			this.imageListButton.Images.SetKeyName(8, "");
			this.imageListButton.Images.SetKeyName(9, "");
			this.imageListButton.Images.SetKeyName(10, "");
			this.imageListButton.Images.SetKeyName(11, "");
			this.imageListButton.Images.SetKeyName(12, "");
			this.imageListButton.Images.SetKeyName(13, "");
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonNew,
            this.toolBarButtonOpen,
            this.toolBarButtonMru,
            this.toolBarButtonSave,
            this.toolBarButtonName,
            this.toolBarButtonBackup,
            this.toolBarButtonPrint,
            this.toolBarButtonFind,
            this.toolBarButtonCalendar,
            this.toolBarButtonLink,
            this.toolBarButtonFont,
            this.toolBarButtonShrink,
            this.toolBarButtonSplit,
            this.toolBarButtonHelp,
            this.toolBarButtonExit});
			this.toolBar1.ButtonSize = new System.Drawing.Size(24, 23);
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageListToolBar;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(492, 106);
			this.toolBar1.TabIndex = 1;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButtonNew
			// 
			this.toolBarButtonNew.ImageIndex = 0;
			this.toolBarButtonNew.Name = "toolBarButtonNew";
			this.toolBarButtonNew.ToolTipText = "新規作成(New)";
			// 
			// toolBarButtonOpen
			// 
			this.toolBarButtonOpen.ImageIndex = 1;
			this.toolBarButtonOpen.Name = "toolBarButtonOpen";
			this.toolBarButtonOpen.ToolTipText = "開く(Open)";
			// 
			// toolBarButtonMru
			// 
			this.toolBarButtonMru.DropDownMenu = this.contextMenuMru;
			this.toolBarButtonMru.ImageIndex = 2;
			this.toolBarButtonMru.Name = "toolBarButtonMru";
			this.toolBarButtonMru.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonMru.Text = "mru";
			this.toolBarButtonMru.ToolTipText = "最近使ったファイル(MRU)";
			this.contextMenuMru.Popup += new System.EventHandler(this.contextMenuMru_Popup);
			// 
			// toolBarButtonSave
			// 
			this.toolBarButtonSave.ImageIndex = 3;
			this.toolBarButtonSave.Name = "toolBarButtonSave";
			this.toolBarButtonSave.ToolTipText = "上書き保存(Save)";
			// 
			// toolBarButtonName
			// 
			this.toolBarButtonName.ImageIndex = 4;
			this.toolBarButtonName.Name = "toolBarButtonName";
			this.toolBarButtonName.ToolTipText = "名前を付けて保存";
			// 
			// toolBarButtonBackup
			// 
			this.toolBarButtonBackup.ImageIndex = 5;
			this.toolBarButtonBackup.Name = "toolBarButtonBackup";
			this.toolBarButtonBackup.ToolTipText = "バックアップ(Backup)";
			// 
			// toolBarButtonPrint
			// 
			this.toolBarButtonPrint.DropDownMenu = this.contextMenuPrint;
			this.toolBarButtonPrint.ImageIndex = 6;
			this.toolBarButtonPrint.Name = "toolBarButtonPrint";
			this.toolBarButtonPrint.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonPrint.ToolTipText = "印刷";
			// 
			// contextMenuPrint
			// 
			this.contextMenuPrint.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemPrintPrint,
            this.menuItemPrintPrintPreview,
            this.menuItemPrintPageSetup,
            this.menuItemPrintFont,
            this.menuItemPrintFile,
            this.menuItemPrintSeparator1,
            this.menuItemPrintNumberOption,
            this.menuItemPrintButtonOption,
            this.menuItemPrintEnglishOption,
            this.menuItem1,
            this.menuItemPrintBunsyoOption,
            this.menuItemNoPrintContentsOption,
            this.menuItem2,
            this.menuItemPrintHelp});
			this.contextMenuPrint.Popup += new System.EventHandler(this.contextMenuPrint_Popup);
			// 
			// menuItemPrintPrint
			// 
			this.menuItemPrintPrint.Index = 0;
			this.menuItemPrintPrint.Text = "印刷";
			this.menuItemPrintPrint.Click += new System.EventHandler(this.menuItemPrintPrint_Click);
			// 
			// menuItemPrintPrintPreview
			// 
			this.menuItemPrintPrintPreview.Index = 1;
			this.menuItemPrintPrintPreview.Text = "印刷プレビュー";
			this.menuItemPrintPrintPreview.Click += new System.EventHandler(this.menuItemPrintPrintPreview_Click);
			// 
			// menuItemPrintPageSetup
			// 
			this.menuItemPrintPageSetup.Index = 2;
			this.menuItemPrintPageSetup.Text = "ページ設定";
			this.menuItemPrintPageSetup.Click += new System.EventHandler(this.menuItemPrintPageSetup_Click);
			// 
			// menuItemPrintFont
			// 
			this.menuItemPrintFont.Index = 3;
			this.menuItemPrintFont.Text = "印刷フォント";
			this.menuItemPrintFont.Click += new System.EventHandler(this.menuItemPrintFont_Click);
			// 
			// menuItemPrintFile
			// 
			this.menuItemPrintFile.Index = 4;
			this.menuItemPrintFile.Text = "ファイルへ出力";
			this.menuItemPrintFile.Click += new System.EventHandler(this.menuItemPrintFile_Click);
			// 
			// menuItemPrintSeparator1
			// 
			this.menuItemPrintSeparator1.Index = 5;
			this.menuItemPrintSeparator1.Text = "-";
			// 
			// menuItemPrintNumberOption
			// 
			this.menuItemPrintNumberOption.Checked = true;
			this.menuItemPrintNumberOption.Index = 6;
			this.menuItemPrintNumberOption.Text = "見出しに番号を付ける";
			this.menuItemPrintNumberOption.Click += new System.EventHandler(this.menuItemPrintNumberOption_Click);
			// 
			// menuItemPrintButtonOption
			// 
			this.menuItemPrintButtonOption.Checked = true;
			this.menuItemPrintButtonOption.Index = 7;
			this.menuItemPrintButtonOption.Text = "項目の標識を印刷";
			this.menuItemPrintButtonOption.Click += new System.EventHandler(this.menuItemPrintButtonOption_Click);
			// 
			// menuItemPrintEnglishOption
			// 
			this.menuItemPrintEnglishOption.Checked = true;
			this.menuItemPrintEnglishOption.Index = 8;
			this.menuItemPrintEnglishOption.Text = "英文文書";
			this.menuItemPrintEnglishOption.Click += new System.EventHandler(this.menuItemPrintEnglishOption_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 9;
			this.menuItem1.Text = "-";
			// 
			// menuItemPrintBunsyoOption
			// 
			this.menuItemPrintBunsyoOption.Checked = true;
			this.menuItemPrintBunsyoOption.Index = 10;
			this.menuItemPrintBunsyoOption.Text = "選択範囲の見出しの番号を１から始める";
			this.menuItemPrintBunsyoOption.Click += new System.EventHandler(this.menuItemPrintBunsyoOption_Click);
			// 
			// menuItemNoPrintContentsOption
			// 
			this.menuItemNoPrintContentsOption.Checked = true;
			this.menuItemNoPrintContentsOption.Index = 11;
			this.menuItemNoPrintContentsOption.Text = "選択範囲の印刷では目次を印刷しない";
			this.menuItemNoPrintContentsOption.Click += new System.EventHandler(this.menuItemNoPrintContentsOption_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 12;
			this.menuItem2.Text = "-";
			// 
			// menuItemPrintHelp
			// 
			this.menuItemPrintHelp.Index = 13;
			this.menuItemPrintHelp.Text = "選択範囲の印刷ヘルプ";
			this.menuItemPrintHelp.Click += new System.EventHandler(this.menuItemPrintHelp_Click);
			// 
			// toolBarButtonFind
			// 
			this.toolBarButtonFind.ImageIndex = 7;
			this.toolBarButtonFind.Name = "toolBarButtonFind";
			this.toolBarButtonFind.ToolTipText = "検索(F2,F3)";
			// 
			// toolBarButtonCalendar
			// 
			this.toolBarButtonCalendar.DropDownMenu = this.contextMenuCalendar;
			this.toolBarButtonCalendar.ImageIndex = 8;
			this.toolBarButtonCalendar.Name = "toolBarButtonCalendar";
			this.toolBarButtonCalendar.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonCalendar.ToolTipText = "日時を貼り付け(F7)";
			this.contextMenuCalendar.Popup += new System.EventHandler(this.contextMenuCalendar_Popup);
			// 
			// toolBarButtonLink
			// 
			this.toolBarButtonLink.DropDownMenu = this.contextMenuTool;
			this.toolBarButtonLink.ImageIndex = 9;
			this.toolBarButtonLink.Name = "toolBarButtonLink";
			this.toolBarButtonLink.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonLink.ToolTipText = "ツール";
			this.contextMenuTool.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemLink,
            this.menuItemNikki});
			// 
			// menuItemLink
			// 
			this.menuItemLink.Index = 0;
			this.menuItemLink.Text = "ハイパーリンクを貼り付け";
			this.menuItemLink.Click += new System.EventHandler(this.menuItemLink_Click);
			// 
			// menuItemNikki
			// 
			this.menuItemNikki.Index = 1;
			this.menuItemNikki.Text = "日記帳を貼り付け";
			this.menuItemNikki.Click += new System.EventHandler(this.menuItemNikki_Click);
			// 
			// toolBarButtonFont
			// 
			this.toolBarButtonFont.ImageIndex = 10;
			this.toolBarButtonFont.Name = "toolBarButtonFont";
			this.toolBarButtonFont.ToolTipText = "画面フォント";
			// 
			// toolBarButtonShrink
			// 
			this.toolBarButtonShrink.DropDownMenu = this.contextMenuShrink;
			this.toolBarButtonShrink.ImageIndex = 11;
			this.toolBarButtonShrink.Name = "toolBarButtonShrink";
			this.toolBarButtonShrink.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonShrink.ToolTipText = "項目を開閉(F8)";
			this.contextMenuShrink.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemCloseForward});
			this.contextMenuShrink.Popup += new System.EventHandler(this.contextMenuShrink_Popup);
			// 
			// menuItemCloseForward
			// 
			this.menuItemCloseForward.Checked = true;
			this.menuItemCloseForward.Index = 0;
			this.menuItemCloseForward.Text = "項目を開くとき後に続く項目を閉じる";
			this.menuItemCloseForward.Click += new System.EventHandler(this.menuItemCloseForward_Click);
			// 
			// toolBarButtonSplit
			// 
			this.toolBarButtonSplit.ImageIndex = 12;
			this.toolBarButtonSplit.Name = "toolBarButtonSplit";
			this.toolBarButtonSplit.ToolTipText = "目次を開閉(F9)";
			// 
			// toolBarButtonHelp
			// 
			this.toolBarButtonHelp.DropDownMenu = this.contextMenuHelp;
			this.toolBarButtonHelp.ImageIndex = 13;
			this.toolBarButtonHelp.Name = "toolBarButtonHelp";
			this.toolBarButtonHelp.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonHelp.ToolTipText = "ヘルプ(F1)";
			this.contextMenuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemHelpDocument,
            this.menuItemHelpVersion});
			// 
			// menuItemHelpDocument
			// 
			this.menuItemHelpDocument.Index = 0;
			this.menuItemHelpDocument.Text = "解説書を表示";
			this.menuItemHelpDocument.Click += new System.EventHandler(this.menuItemHelpDocument_Click);
			// 
			// menuItemHelpVersion
			// 
			this.menuItemHelpVersion.Index = 1;
			this.menuItemHelpVersion.Text = "バージョン情報";
			this.menuItemHelpVersion.Click += new System.EventHandler(this.menuItemHelpVersion_Click);
			// 
			// toolBarButtonExit
			// 
			this.toolBarButtonExit.ImageIndex = 14;
			this.toolBarButtonExit.Name = "toolBarButtonExit";
			this.toolBarButtonExit.ToolTipText = "終了(Alt+F4)";
			// 
			// imageListToolBar
			// 
			this.imageListToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBar.ImageStream")));
			this.imageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListToolBar.Images.SetKeyName(0, "");
			this.imageListToolBar.Images.SetKeyName(1, "");
			this.imageListToolBar.Images.SetKeyName(2, "");
			this.imageListToolBar.Images.SetKeyName(3, "");
			this.imageListToolBar.Images.SetKeyName(4, "");
			this.imageListToolBar.Images.SetKeyName(5, "");
			this.imageListToolBar.Images.SetKeyName(6, "");
			this.imageListToolBar.Images.SetKeyName(7, "");
			this.imageListToolBar.Images.SetKeyName(8, "");
			this.imageListToolBar.Images.SetKeyName(9, "HAMMER.ICO");
			this.imageListToolBar.Images.SetKeyName(10, "");
			this.imageListToolBar.Images.SetKeyName(11, "TRFFC171.ICO");
			this.imageListToolBar.Images.SetKeyName(12, "");
			this.imageListToolBar.Images.SetKeyName(13, "HELP.BMP");
			this.imageListToolBar.Images.SetKeyName(14, "");
			this.imageListToolBar.Images.SetKeyName(15, "");
			this.imageListToolBar.Images.SetKeyName(16, "WRENCH.ICO");
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.monthCalendar1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 106);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(211, 360);
			this.panel1.TabIndex = 2;
			// 
			// monthCalendar1
			// 
			this.monthCalendar1.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.monthCalendar1.Location = new System.Drawing.Point(6, 6);
			this.monthCalendar1.Name = "monthCalendar1";
			this.monthCalendar1.TabIndex = 0;
			this.monthCalendar1.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendar1_DateSelected);
			this.monthCalendar1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.monthCalendar1_KeyDown);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(211, 106);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(281, 360);
			this.panel2.TabIndex = 3;
			// 
			// splitter1
			// 
			this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitter1.Location = new System.Drawing.Point(211, 106);
			this.splitter1.MinExtra = 0;
			this.splitter1.MinSize = 0;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(6, 360);
			this.splitter1.TabIndex = 4;
			this.splitter1.TabStop = false;
			this.splitter1.Move += new System.EventHandler(this.splitter1_Move);
			//
			// openFileDialogLink
			//
			this.openFileDialogLink.AddExtension = false;
			this.openFileDialogLink.CheckFileExists = false;
			this.openFileDialogLink.DereferenceLinks = false;
			this.openFileDialogLink.ShowHelp = true;
			this.openFileDialogLink.Title = "ハイパーリンクを貼り付け";
			this.openFileDialogLink.HelpRequest += new System.EventHandler(this.openFileDialogLink_HelpRequest);
			// 
			// contextMenuTxText
			// 
			this.contextMenuTxText.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemTxTextUndo,
            this.menuItemTxTextRedo,
            this.menuItemTxTextCut,
            this.menuItemTxTextCopy,
            this.menuItemTxTextPaste,
            this.menuItemTxTextSelectAll,
            this.menuItemTxTextPrint,
            this.menuItemTxTextPrintPreview,
            this.toolStripSeparator1,
            this.menuItemTxTextHelp});
			this.contextMenuTxText.Name = "contextMenuTxText";
			this.contextMenuTxText.Size = new System.Drawing.Size(195, 208);
			this.contextMenuTxText.Opened += new System.EventHandler(this.contextMenuTxText_Popup);
			// 
			// menuItemTxTextUndo
			// 
			this.menuItemTxTextUndo.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextUndo.Image")));
			this.menuItemTxTextUndo.Name = "menuItemTxTextUndo";
			this.menuItemTxTextUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
			this.menuItemTxTextUndo.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextUndo.Text = "元に戻す(&Z)";
			this.menuItemTxTextUndo.Click += new System.EventHandler(this.menuItemTxTextUndo_Click);
			// 
			// menuItemTxTextRedo
			// 
			this.menuItemTxTextRedo.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextRedo.Image")));
			this.menuItemTxTextRedo.Name = "menuItemTxTextRedo";
			this.menuItemTxTextRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
			this.menuItemTxTextRedo.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextRedo.Text = "やり直し(&Y)";
			this.menuItemTxTextRedo.Click += new System.EventHandler(this.menuItemTxTextRedo_Click);
			// 
			// menuItemTxTextCut
			// 
			this.menuItemTxTextCut.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextCut.Image")));
			this.menuItemTxTextCut.Name = "menuItemTxTextCut";
			this.menuItemTxTextCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.menuItemTxTextCut.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextCut.Text = "切り取り(&X)";
			this.menuItemTxTextCut.Click += new System.EventHandler(this.menuItemTxTextCut_Click);
			// 
			// menuItemTxTextCopy
			// 
			this.menuItemTxTextCopy.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextCopy.Image")));
			this.menuItemTxTextCopy.Name = "menuItemTxTextCopy";
			this.menuItemTxTextCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.menuItemTxTextCopy.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextCopy.Text = "コピー(&C)";
			this.menuItemTxTextCopy.Click += new System.EventHandler(this.menuItemTxTextCopy_Click);
			// 
			// menuItemTxTextPaste
			// 
			this.menuItemTxTextPaste.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextPaste.Image")));
			this.menuItemTxTextPaste.Name = "menuItemTxTextPaste";
			this.menuItemTxTextPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			this.menuItemTxTextPaste.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextPaste.Text = "貼り付け(&V)";
			this.menuItemTxTextPaste.Click += new System.EventHandler(this.menuItemTxTextPaste_Click);
			// 
			// menuItemTxTextSelectAll
			// 
			this.menuItemTxTextSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextSelectAll.Image")));
			this.menuItemTxTextSelectAll.Name = "menuItemTxTextSelectAll";
			this.menuItemTxTextSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
			this.menuItemTxTextSelectAll.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextSelectAll.Text = "すべて選択(&A)";
			this.menuItemTxTextSelectAll.Click += new System.EventHandler(this.menuItemTxTextSelectAll_Click);
			// 
			// menuItemTxTextPrint
			// 
			this.menuItemTxTextPrint.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextPrint.Image")));
			this.menuItemTxTextPrint.Name = "menuItemTxTextPrint";
			this.menuItemTxTextPrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.menuItemTxTextPrint.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextPrint.Text = "印刷(P)";
			this.menuItemTxTextPrint.Click += new System.EventHandler(this.menuItemTxTextPrint_Click);
			// 
			// menuItemTxTextPrintPreview
			// 
			this.menuItemTxTextPrintPreview.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextPrintPreview.Image")));
			this.menuItemTxTextPrintPreview.Name = "menuItemTxTextPrintPreview";
			this.menuItemTxTextPrintPreview.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
			this.menuItemTxTextPrintPreview.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextPrintPreview.Text = "印刷プレビュー(&W)";
			this.menuItemTxTextPrintPreview.Click += new System.EventHandler(this.menuItemTxTextPrintPreview_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(191, 6);
			// 
			// menuItemTxTextHelp
			// 
			this.menuItemTxTextHelp.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxTextHelp.Image")));
			this.menuItemTxTextHelp.Name = "menuItemTxTextHelp";
			this.menuItemTxTextHelp.Size = new System.Drawing.Size(194, 22);
			this.menuItemTxTextHelp.Text = "選択範囲の印刷ヘルプ";
			this.menuItemTxTextHelp.Click += new System.EventHandler(this.menuItemTxTextHelp_Click);
			// 
			// contextMenuTxLine
			// 
			this.contextMenuTxLine.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemTxLineUndo,
            this.menuItemTxLineRedo,
            this.menuItemTxLineCut,
            this.menuItemTxLineCopy,
            this.menuItemTxLinePaste,
            this.menuItemTxLineDateTime});
			this.contextMenuTxLine.Name = "contextMenuTxLine";
			this.contextMenuTxLine.Size = new System.Drawing.Size(200, 136);
			this.contextMenuTxLine.Opened += new System.EventHandler(this.contextMenuTxLine_Popup);
			// 
			// menuItemTxLineUndo
			// 
			this.menuItemTxLineUndo.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxLineUndo.Image")));
			this.menuItemTxLineUndo.Name = "menuItemTxLineUndo";
			this.menuItemTxLineUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
			this.menuItemTxLineUndo.Size = new System.Drawing.Size(199, 22);
			this.menuItemTxLineUndo.Text = "元に戻す(&Z)";
			this.menuItemTxLineUndo.Click += new System.EventHandler(this.menuItemTxLineUndo_Click);
			// 
			// menuItemTxLineRedo
			// 
			this.menuItemTxLineRedo.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxLineRedo.Image")));
			this.menuItemTxLineRedo.Name = "menuItemTxLineRedo";
			this.menuItemTxLineRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
			this.menuItemTxLineRedo.Size = new System.Drawing.Size(199, 22);
			this.menuItemTxLineRedo.Text = "やり直し(&Y)";
			this.menuItemTxLineRedo.Click += new System.EventHandler(this.menuItemTxLineRedo_Click);
			// 
			// menuItemTxLineCut
			// 
			this.menuItemTxLineCut.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxLineCut.Image")));
			this.menuItemTxLineCut.Name = "menuItemTxLineCut";
			this.menuItemTxLineCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.menuItemTxLineCut.Size = new System.Drawing.Size(199, 22);
			this.menuItemTxLineCut.Text = "切り取り(&X)";
			this.menuItemTxLineCut.Click += new System.EventHandler(this.menuItemTxLineCut_Click);
			// 
			// menuItemTxLineCopy
			// 
			this.menuItemTxLineCopy.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxLineCopy.Image")));
			this.menuItemTxLineCopy.Name = "menuItemTxLineCopy";
			this.menuItemTxLineCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.menuItemTxLineCopy.Size = new System.Drawing.Size(199, 22);
			this.menuItemTxLineCopy.Text = "コピー(&C)";
			this.menuItemTxLineCopy.Click += new System.EventHandler(this.menuItemTxLineCopy_Click);
			// 
			// menuItemTxLinePaste
			// 
			this.menuItemTxLinePaste.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxLinePaste.Image")));
			this.menuItemTxLinePaste.Name = "menuItemTxLinePaste";
			this.menuItemTxLinePaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			this.menuItemTxLinePaste.Size = new System.Drawing.Size(199, 22);
			this.menuItemTxLinePaste.Text = "貼り付け(&V)";
			this.menuItemTxLinePaste.Click += new System.EventHandler(this.menuItemTxLinePaste_Click);
			// 
			// menuItemTxLineDateTime
			// 
			this.menuItemTxLineDateTime.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTxLineDateTime.Image")));
			this.menuItemTxLineDateTime.Name = "menuItemTxLineDateTime";
			this.menuItemTxLineDateTime.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
			this.menuItemTxLineDateTime.Size = new System.Drawing.Size(199, 22);
			this.menuItemTxLineDateTime.Text = "日付を貼り付け(&D)";
			this.menuItemTxLineDateTime.Click += new System.EventHandler(this.menuItemTxLineDateTime_Click);
			// 
			// contextMenuBtOpen
			// 
			this.contextMenuBtOpen.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemBtOpenUndo,
            this.menuItemBtOpenRedo,
            this.menuItemBtOpenCut,
            this.menuItemBtOpenCopy,
            this.menuItemBtOpenPaste,
            this.menuItemBtOpenDelete,
            this.menuItemBtOpenAdd,
            this.menuItemBtOpenNewChild,
            this.toolStripSeparator2,
            this.menuItemBtOpenComplete,
            this.menuItemBtOpenCancel,
            this.menuItemBtOpenEmergency,
            this.menuItemBtOpenQuestion,
            this.menuItemBtOpenNone,
            this.menuItemBtOpenClear});
			this.contextMenuBtOpen.Name = "contextMenuBtOpen";
			this.contextMenuBtOpen.Size = new System.Drawing.Size(178, 340);
			this.contextMenuBtOpen.Opened += new System.EventHandler(this.contextMenuBtOpen_Popup);
			// 
			// menuItemBtOpenUndo
			// 
			this.menuItemBtOpenUndo.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenUndo.Image")));
			this.menuItemBtOpenUndo.Name = "menuItemBtOpenUndo";
			this.menuItemBtOpenUndo.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenUndo.Text = "元に戻す";
			this.menuItemBtOpenUndo.Click += new System.EventHandler(this.menuItemBtOpenUndo_Click);
			// 
			// menuItemBtOpenRedo
			// 
			this.menuItemBtOpenRedo.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenRedo.Image")));
			this.menuItemBtOpenRedo.Name = "menuItemBtOpenRedo";
			this.menuItemBtOpenRedo.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenRedo.Text = "やり直し";
			this.menuItemBtOpenRedo.Click += new System.EventHandler(this.menuItemBtOpenRedo_Click);
			// 
			// menuItemBtOpenCut
			// 
			this.menuItemBtOpenCut.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenCut.Image")));
			this.menuItemBtOpenCut.Name = "menuItemBtOpenCut";
			this.menuItemBtOpenCut.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenCut.Text = "切り取り";
			this.menuItemBtOpenCut.Click += new System.EventHandler(this.menuItemBtOpenCut_Click);
			// 
			// menuItemBtOpenCopy
			// 
			this.menuItemBtOpenCopy.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenCopy.Image")));
			this.menuItemBtOpenCopy.Name = "menuItemBtOpenCopy";
			this.menuItemBtOpenCopy.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenCopy.Text = "コピー";
			this.menuItemBtOpenCopy.Click += new System.EventHandler(this.menuItemBtOpenCopy_Click);
			// 
			// menuItemBtOpenPaste
			// 
			this.menuItemBtOpenPaste.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenPaste.Image")));
			this.menuItemBtOpenPaste.Name = "menuItemBtOpenPaste";
			this.menuItemBtOpenPaste.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenPaste.Text = "貼り付け";
			this.menuItemBtOpenPaste.Click += new System.EventHandler(this.menuItemBtOpenPaste_Click);
			// 
			// menuItemBtOpenDelete
			// 
			this.menuItemBtOpenDelete.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenDelete.Image")));
			this.menuItemBtOpenDelete.Name = "menuItemBtOpenDelete";
			this.menuItemBtOpenDelete.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenDelete.Text = "削除";
			this.menuItemBtOpenDelete.Click += new System.EventHandler(this.menuItemBtOpenDelete_Click);
			// 
			// menuItemBtOpenAdd
			// 
			this.menuItemBtOpenAdd.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenAdd.Image")));
			this.menuItemBtOpenAdd.Name = "menuItemBtOpenAdd";
			this.menuItemBtOpenAdd.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenAdd.Text = "項目を追加(Enter)";
			this.menuItemBtOpenAdd.Click += new System.EventHandler(this.menuItemBtOpenAdd_Click);
			// 
			// menuItemBtOpenNewChild
			// 
			this.menuItemBtOpenNewChild.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenNewChild.Image")));
			this.menuItemBtOpenNewChild.Name = "menuItemBtOpenNewChild";
			this.menuItemBtOpenNewChild.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenNewChild.Text = "子を作る(Shift+Enter)";
			this.menuItemBtOpenNewChild.Click += new System.EventHandler(this.menuItemBtOpenNewChild_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(174, 6);
			// 
			// menuItemBtOpenComplete
			// 
			this.menuItemBtOpenComplete.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenComplete.Image")));
			this.menuItemBtOpenComplete.Name = "menuItemBtOpenComplete";
			this.menuItemBtOpenComplete.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenComplete.Text = "ＯＫ\u3000完了";
			this.menuItemBtOpenComplete.Click += new System.EventHandler(this.menuItemBtOpenComplete_Click);
			// 
			// menuItemBtOpenCancel
			// 
			this.menuItemBtOpenCancel.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenCancel.Image")));
			this.menuItemBtOpenCancel.Name = "menuItemBtOpenCancel";
			this.menuItemBtOpenCancel.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenCancel.Text = "Ｃａｎｃｅｌ\u3000中止";
			this.menuItemBtOpenCancel.Click += new System.EventHandler(this.menuItemBtOpenCancel_Click);
			// 
			// menuItemBtOpenEmergency
			// 
			this.menuItemBtOpenEmergency.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenEmergency.Image")));
			this.menuItemBtOpenEmergency.Name = "menuItemBtOpenEmergency";
			this.menuItemBtOpenEmergency.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenEmergency.Text = "緊急\u3000優先";
			this.menuItemBtOpenEmergency.Click += new System.EventHandler(this.menuItemBtOpenEmergency_Click);
			// 
			// menuItemBtOpenQuestion
			// 
			this.menuItemBtOpenQuestion.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenQuestion.Image")));
			this.menuItemBtOpenQuestion.Name = "menuItemBtOpenQuestion";
			this.menuItemBtOpenQuestion.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenQuestion.Text = "考慮中\u3000指示待ち";
			this.menuItemBtOpenQuestion.Click += new System.EventHandler(this.menuItemBtOpenQuestion_Click);
			// 
			// menuItemBtOpenNone
			// 
			this.menuItemBtOpenNone.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenNone.Image")));
			this.menuItemBtOpenNone.Name = "menuItemBtOpenNone";
			this.menuItemBtOpenNone.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenNone.Text = "進行中";
			this.menuItemBtOpenNone.Click += new System.EventHandler(this.menuItemBtOpenNone_Click);
			// 
			// menuItemBtOpenClear
			// 
			this.menuItemBtOpenClear.Image = ((System.Drawing.Image)(resources.GetObject("menuItemBtOpenClear.Image")));
			this.menuItemBtOpenClear.Name = "menuItemBtOpenClear";
			this.menuItemBtOpenClear.Size = new System.Drawing.Size(177, 22);
			this.menuItemBtOpenClear.Text = "再利用";
			this.menuItemBtOpenClear.Click += new System.EventHandler(this.menuItemBtOpenClear_Click);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(492, 466);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.toolBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = System.Windows.Forms.ImeMode.Hiragana;
			this.KeyPreview = true;
			this.MinimumSize = new System.Drawing.Size(500, 400);
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Form1";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
			this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged);
			this.Activated += new System.EventHandler(this.Form1_Activated);
			this.KeyDown += new KeyEventHandler(this.Form1_KeyDown);
			this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
			this.panel1.ResumeLayout(false);
			this.contextMenuTxText.ResumeLayout(false);
			this.contextMenuTxLine.ResumeLayout(false);
			this.contextMenuBtOpen.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        #region コンストラクタ
		/// <summary>
		/// Order matters here. InitializeComponent, then the dialogs, then the row labels;
		/// GetRegistryValues comes after the labels because its ApplyFontSub sets every m_lbLine
		/// font. A blank new document is set up next, so m_ar has at least one line even if the
		/// following open fails. Finally, the command-line file or the MRU top is opened.
		/// </summary>
		public Form1(string arg)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Window
			splitter1.Visible = false;

			// OpenFileDialog
			openFileDialog1 = new OpenFileDialog();
			// Both file dialogs filter on the notebook extension and start in the user's documents
			// folder.
			openFileDialog1.Filter = Ar.m_filter;
			openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// SaveFileDialog
			saveFileDialog1 = new SaveFileDialog();
			saveFileDialog1.DefaultExt = Ar.m_defaultExt;
			saveFileDialog1.Filter = Ar.m_filter;
			saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// OpenFileDialog
			openFileDialogLink.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// MenuItem
			for(int i=0; i<=29; i++)
			{
				// Every MRU item shares one Click handler, which finds its own index by comparing
				// the sender against this array.
				menuItemFileMru[i] = new MenuItem();
				menuItemFileMru[i].Click += new EventHandler(this.menuItemFileMru_Click);
			}

			// MenuItem
			for(int i=0; i<=EnbCalendar.m_maxUb; i++)
			{
				// Same shared-handler scheme for the calendar entries; menuItemFileCalendar_Click
				// identifies the clicked one by reference.
				menuItemFileCalendar[i] = new MenuItem();
				menuItemFileCalendar[i].Click += new EventHandler(this.menuItemFileCalendar_Click);
			}

			// コントロールの登録
			panel1.Controls.Add(vScrollBar1);
			// Outline controls go into panel1 and the body editor into panel2; the row labels
			// added in the loop below also go into panel1.
			panel1.Controls.Add(panel3);
			panel1.Controls.Add(m_txLine);
			panel2.Controls.Add(m_txText);

			// vScrollBar1 ---------------------------------------------------------------
			vScrollBar1.Width	= 0;
			vScrollBar1.Height	= 0;
			vScrollBar1.Left	= 0;
			vScrollBar1.Top		= 0;
			vScrollBar1.Name	= "vScrollBar1";
			vScrollBar1.TabIndex= 0;
			vScrollBar1.Scroll += new ScrollEventHandler(this.vScrollBar1_Scroll);

			// m_txText ---------------------------------------------------------------
			m_txText_TextChangedEventHandler	= new EventHandler(this.m_txText_TextChanged);
			// MouseDown on the body is attached directly; it handles link clicks and moves the
			// focus role to the body.
			m_txText.MouseDown					+= new MouseEventHandler(this.m_txText_MouseDown);

			m_txText.ContextMenuStrip			= contextMenuTxText;
			m_txText.Width		= 0;
			m_txText.Height		= 0;
			m_txText.Left		= 0;
			m_txText.Top		= 0;
			m_txText.Name		= "m_txText";
			m_txText.Text		= "";
			m_txText.AcceptsTab	= true;
			m_txText.TabStop	= false;
			m_txText.Font		= m_ar.m_font;
			m_txText.BorderStyle= BorderStyle.Fixed3D;
			m_txText.ImeMode	= ImeMode.Hiragana;

			// m_txLine ---------------------------------------------------------------
			m_txLine_TextChangedEventHandler	= new EventHandler(this.m_txLine_TextChanged);
			// Like the TextChanged delegates, this MouseDown handler is attached and detached by
			// Form1_Paint.
			m_txLine_MouseDownMouseEventHandler	= new MouseEventHandler(this.m_txLine_MouseDown);
			// The mouse wheel over the heading box scrolls the outline through CommonMouseWheel.
			m_txLine.MouseWheel					+= new MouseEventHandler(this.m_txLine_MouseWheel);

			m_txLine.ContextMenuStrip			= contextMenuTxLine;
			m_txLine.Width		= 0;
			m_txLine.Height		= 0;
			m_txLine.Left		= 0;
			m_txLine.Top		= 0;
			m_txLine.Name		= "m_txLine";
			m_txLine.Text		= "";
			m_txLine.AcceptsTab	= true;
			m_txLine.TabStop	= false;
			m_txLine.Font		= m_ar.m_font;
			m_txLine.BorderStyle= BorderStyle.None;
			// The heading box shows a single row, so it has no scroll bars, and URL detection is
			// off so headings are not turned into links.
			m_txLine.ScrollBars	= RichTextBoxScrollBars.None;
			m_txLine.DetectUrls	= false;
			m_txLine.ImeMode	= ImeMode.Hiragana;

			// storedPageSettings
			storedPageSettings	= new PageSettings();
			// Margins are in hundredths of an inch, so 100 is one inch on each side;
			// GetRegistryValues replaces them with the stored values.
			storedPageSettings.Margins = new Margins(100,100,100,100);

			// monthCalendar1
			monthCalendar1.Visible		= false;

			// m_btOpenと m_lbLine
			for(int i=0;	i<=Ar.m_maxTxLineUb;	i++)
			{
				// new
				m_btOpen[i]		= new Label();
				m_lbLine[i]		= new Label();

				// Width
				m_btOpen[i].Width	= 0;
				m_lbLine[i].Width	= 0;

				// Controls
				panel1.Controls.Add(m_btOpen[i]);
				panel1.Controls.Add(m_lbLine[i]);

				// Label m_btOpen
				m_btOpen[i].MouseDown	+= new MouseEventHandler(this.m_btOpen_MouseDown);
				m_btOpen[i].MouseMove	+= new MouseEventHandler(this.m_btOpen_MouseMove);
				m_btOpen[i].MouseUp		+= new MouseEventHandler(this.m_btOpen_MouseUp);
				m_btOpen[i].DragDrop	+= new DragEventHandler(this.m_btOpen_DragDrop);
				m_btOpen[i].DragEnter	+= new DragEventHandler(this.m_btOpen_DragEnter);
				m_btOpen[i].ContextMenuStrip	= contextMenuBtOpen;
				m_btOpen[i].Cursor			= Cursors.Hand;
				m_btOpen[i].BackColor		= SystemColors.ControlDark;
				m_btOpen[i].FlatStyle		= FlatStyle.Popup;
				m_btOpen[i].AllowDrop		= true;
				m_btOpen[i].TabStop			= false;
				m_btOpen[i].BorderStyle		= BorderStyle.Fixed3D;

				// Label m_lbLine
				m_lbLine[i].MouseDown		+= new MouseEventHandler(this.m_lbLine_MouseDown);
				// Heading labels share the screen font; ApplyFontSub updates them whenever that
				// font changes.
				m_lbLine[i].TextAlign		= ContentAlignment.BottomLeft;
				m_lbLine[i].Font			= m_ar.m_font;
				m_lbLine[i].BackColor		= SystemColors.Window;
			}

			// .NET Framework のレジストリからデフォールト値を拾い出す。	
			GetRegistryValues();

			// 新規作成の状態にしておく
			toolBarFileNew_ClickSub();

			// A command-line file is opened by its full path; without one, the first MRU entry is
			// reopened if it still exists.
			if(arg!="")		// アーギュメントがあるなら、ファイルを読む
				toolBarFileOpen_ClickSub(Path.GetFullPath(arg));
			else			// なければ、MRUのトップを開く
				toolBarMru_ClickSub();
		}
        #endregion

		/// <summary>
		/// Lays out the whole window from m_ar on every repaint: row count, scroll range, label
		/// texts, colours and indents, the heading box and the body box, and the focus. m_bInPaint
		/// blocks re-entry and makes the key and text handlers refuse to act while this runs.
		/// </summary>
		private void Form1_Paint(object sender, PaintEventArgs e)
		{
			// While the window is minimized nothing is laid out.
			if(WindowState == FormWindowState.Minimized)
				;
			else
			{
				// ライブで描画フラグがオンなら帰る
				if(m_ar.m_bInPaint == true)
					return;

				// インペイントフラグをオンにする
				m_ar.m_bInPaint	= true;

				// コントロールのイベントハンドラを一時解除する
				m_txText.TextChanged		-= m_txText_TextChangedEventHandler;
				// These handlers are detached for the rest of the pass, because setting Text on
				// the boxes below would otherwise write back into m_ar and clear the undo buffer.
				m_txLine.TextChanged		-= m_txLine_TextChangedEventHandler;
				m_txLine.MouseDown			-= m_txLine_MouseDownMouseEventHandler;

				// パネルの長方形を求める
				m_r.X		= 0;
				m_r.Y		= 0;
				// m_r starts as panel1's full client area before being shrunk by the margin.
				m_r.Width	= panel1.Width;
				m_r.Height	= panel1.Height;
				m_r.Inflate(-m_ar.m_delta, -m_ar.m_delta);

				// 表題の設定
				if(m_ar.m_fileLock == null || m_ar.m_fileLock.CanWrite == true)
				{
					// 現在のファイル名を表題に設定
					this.Text = m_ar.TitleFileName(m_ar.m_fileName);
					// The boxes are editable unless a file lock exists that cannot write; in that
					// case the title gets the read-only suffix and both boxes become read-only.
					m_txLine.ReadOnly = false;
					m_txText.ReadOnly = false;
				}
				else
				{
					// 現在のファイル名を表題に設定
					this.Text = m_ar.TitleFileName(m_ar.m_fileName) + "（読み取り専用）";
					m_txLine.ReadOnly = true;
					m_txText.ReadOnly = true;
				}

				// 冗長な空白行を削除する
				m_ar.RemoveBlankLines(true);

				// スクロールバーを再スタートさせる
				if(m_ar.m_bInitializeScrollBar)
				{
					// After a reset the cursor and the scroll bar return to the top. Setting
					// m_scrollbarValue to -1 makes the adjustment below give a cursor of -1, which
					// the clamp turns into 0.
					m_ar.m_bInitializeScrollBar	= false;
					m_ar.m_scrollbarValue	= -1;
					vScrollBar1.Value		= 0;
					m_ar.m_txIndex			= 0;
				}

				// スクロールバーを実情に合わせる
				m_ar.m_txLineUb	= m_r.Height / m_ar.m_h - 1;
				// Visible rows are whatever fits: for example, a 340-pixel area with a row height
				// m_h of 20 gives 340/20-1 = 16, so rows 0 to 16. The result is capped at
				// Ar.m_maxTxLineUb because only that many labels exist.
				if(m_ar.m_txLineUb > Ar.m_maxTxLineUb)
					m_ar.m_txLineUb	= Ar.m_maxTxLineUb;
				int nArLines		= m_ar.GetArActiveLines();
				int n				= m_ar.m_txLineUb + 1;
				if(nArLines <= 0)
				{
					// With no active lines, a full screen of blank lines is appended so every row
					// has an item.
					MessageBox.Show("Error: arActiveLines <= 0", "Form1_Paint");
					vScrollBar1.Value	= 0;
					m_ar.AppendBlankLines(n);
					vScrollBar1.Maximum	= n;
				}
				else
				{
					// Keeps the top visible line inside the list, so row 0 always maps to a real
					// item.
					if(vScrollBar1.Value > nArLines-1)
						vScrollBar1.Value = nArLines-1;

					// Pads with blank lines until the screen is full: with 50 lines, the top at 45
					// and 17 rows, rest is 5 and 12 blank lines are appended.
					int rest	= nArLines - vScrollBar1.Value;
					if( rest < n )
						m_ar.AppendBlankLines(n - rest);

					// The range runs past the last line by ExtraLines, which lets the final item
					// scroll up from the bottom edge.
					vScrollBar1.Maximum	= nArLines + ExtraLines();
				}
				// One page scroll moves by m_txLineUb, one row less than the rows shown, so a row
				// stays in view across the jump.
				vScrollBar1.LargeChange	= m_ar.m_txLineUb;

				// インデックスをスクロールバーの移動量だけ動かす
				m_ar.m_txIndex	+= m_ar.m_scrollbarValue - vScrollBar1.Value;
				// The cursor row moves opposite to the scroll so it stays on the same item. For
				// example, row 5 with an old value of 10 and a new value of 12 gives row 3. The
				// result is clamped to the visible rows, and the new value is recorded for the
				// next pass.
				if(m_ar.m_txIndex < 0)
					m_ar.m_txIndex = 0;
				else if(m_ar.m_txIndex > m_ar.m_txLineUb)
					m_ar.m_txIndex = m_ar.m_txLineUb;
				m_ar.m_scrollbarValue	= vScrollBar1.Value;

				// Height of all visible rows together; the body box and the columns are cut to
				// this height so their bottoms line up.
				int h	= m_ar.m_h * (m_ar.m_txLineUb+1);

				// Panel2
				splitter1.Visible	= true;
				// The body box starts after the splitter's width, is shrunk by the same margin as
				// the outline, and is then given the row height h.
				int m				= splitter1.Width;
				m_txTextRect.X		= m;
				m_txTextRect.Y		= 0;
				m_txTextRect.Width	= panel2.Width - m;
				m_txTextRect.Height	= panel2.Height;
				m_txTextRect.Inflate(-m_ar.m_delta, -m_ar.m_delta);
				m_txTextRect.Height	= h;

				// Panel1
				m_btOpenRect.X		= m_r.Left;
				// Status buttons take a column one row-height wide at the left, the scroll bar one
				// at the right, and the heading labels start after the buttons. The label column
				// is wider than the panel by 100 pixels; the panel clips the excess.
				m_btOpenRect.Y		= m_r.Top;
				m_btOpenRect.Width	= m_ar.m_h;
				m_btOpenRect.Height	= h;
				m_vScrollBarRect.X	= m_r.Right - m_ar.m_h;
				m_vScrollBarRect.Y	= m_r.Top;
				m_vScrollBarRect.Width	= m_ar.m_h;
				m_vScrollBarRect.Height	= h;
				m_lbLineRect.X		= m_btOpenRect.Right;
				m_lbLineRect.Y		= m_r.Top;
				m_lbLineRect.Width	= panel1.Width + 100;
				m_lbLineRect.Height	= h;

				vScrollBar1.SuspendLayout();
				vScrollBar1.Left	= m_vScrollBarRect.Left;
				vScrollBar1.Top		= m_vScrollBarRect.Top;
				vScrollBar1.Width	= m_vScrollBarRect.Width;
				vScrollBar1.Height	= m_vScrollBarRect.Height;
				vScrollBar1.ResumeLayout();

				panel3.SuspendLayout();
				// panel3 fills the space from the scroll bar's right edge to panel1's right edge.
				panel3.Left			= m_vScrollBarRect.Right;
				panel3.Top			= m_vScrollBarRect.Top;
				panel3.Width		= panel1.Right - panel3.Left;
				panel3.Height		= m_vScrollBarRect.Height;
				panel3.ResumeLayout();

				// 目次カーソル以下の任意の数の値とステータスと親インデントを求める
				m_ar.UpdateLineInfo(vScrollBar1.Value);

				// m_btOpenのラベルと色を設定する
				for(int i=0; i <= m_ar.m_txLineUb; i++)
				{
					// m_lineInfo, filled by UpdateLineInfo just above, maps each screen row to an
					// index in m_ar together with its status, indent and colour flag.
					int arIndex	= m_ar.m_lineInfo[i].m_arIndex;
					if(arIndex < 0)
					{
						MessageBox.Show("Error: arIndex < 0", "Form1_Paint");
						break;
					}

					// ステータス設定
					char status	= m_ar.m_lineInfo[i].m_status;
					// Complete, cancel, emergency and question have their own images. Any other
					// status character, including none, uses the None image.
					if(status == Ar.m_statusFlagComplete)
						m_btOpen[i].Image	= imageListButton.Images[(int)Ar.m_buttonImageEnum.Complete];
					else if(status == Ar.m_statusFlagCancel)
						m_btOpen[i].Image	= imageListButton.Images[(int)Ar.m_buttonImageEnum.Cancel];
					else if(status == Ar.m_statusFlagEmergency)
						m_btOpen[i].Image	= imageListButton.Images[(int)Ar.m_buttonImageEnum.Emergency];
					else if(status == Ar.m_statusFlagQuestion)
						m_btOpen[i].Image	= imageListButton.Images[(int)Ar.m_buttonImageEnum.Question];
					else
						m_btOpen[i].Image	= imageListButton.Images[(int)Ar.m_buttonImageEnum.None];

					// ButtonPressFlag 
					if(m_ar.IsFlag(arIndex, Ar.m_findFlagIndex, Ar.m_findFlagFound))
					{
						// A found search match takes precedence over selection, and selection over
						// the normal colours.
						m_btOpen[i].BackColor	= Color.Red;
						m_lbLine[i].BackColor	= Color.Pink;
					}
					// SelectFlag
					else if(m_ar.IsFlag(arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagSelect))
					{
						m_btOpen[i].BackColor= SystemColors.Highlight;
						m_lbLine[i].BackColor= Color.LightBlue;
					}
					// Window
					else
					{
						m_btOpen[i].BackColor= SystemColors.Control;
						m_lbLine[i].BackColor= SystemColors.Window;
					}

					// ラベルの色
					m_lbLine[i].ForeColor	= m_ar.m_lineInfo[i].m_green ? Color.Green : SystemColors.WindowText;

					// ラベルのテキスト
					string s	= m_ar.GetAt(arIndex).Substring(Ar.m_prefixLength);
					// Each label shows the item's text after the fixed prefix, cut at the first
					// newline; an item whose text after the prefix is "Title\nmore" shows "Title".
					int lf		= s.IndexOf("\n");
					if(lf >= 0)
						s	= s.Substring(0, lf);
					m_lbLine[i].Text = s;

				} // for: m_btOpenのラベルと色を設定する

				// m_btOpen と m_lbLine をスタートのy座標から順番に下に配置していく
				int y	= m_r.Top;	// スタートのy座標
				for(int i=0; i <= m_ar.m_txLineUb; i++)
				{
					// Indentation is one row-height per level, so level 2 with m_h 20 shifts both
					// the button and the label right by 40 pixels.
					int x	= m_ar.m_h * m_ar.m_lineInfo[i].m_indent;

					// m_btOpenの配置
					m_btOpen[i].SuspendLayout();
					m_btOpen[i].Left	= m_btOpenRect.Left + x;
					m_btOpen[i].Top		= y;
					m_btOpen[i].Width	= m_ar.m_h;
					m_btOpen[i].Height	= m_ar.m_h;
					m_btOpen[i].ResumeLayout();
					m_btOpen[i].Refresh();

					// m_lbLineの配置
					m_lbLine[i].SuspendLayout();
					m_lbLine[i].Left	= m_lbLineRect.Left + x;
					m_lbLine[i].Top		= y;
					// The label's width shrinks by its indent, so its right edge stays at the
					// column's edge.
					m_lbLine[i].Width	= m_lbLineRect.Width - x;
					m_lbLine[i].Height	= m_ar.m_h;
					m_lbLine[i].ResumeLayout();
					m_lbLine[i].Refresh();

					// yを更新する
					y	+= m_ar.m_h;

				} // for: m_btOpen と m_lbLine の配置

				// 前回より行数が減ったので不要になったコントロールを見えなくする
				if(m_ar.m_txLineUb != m_ar.m_txLineUbSave)
				{
					// Runs only when the row count changed since the last paint: every row beyond
					// the current count is shrunk to nothing, which hides it.
					for(int i=m_ar.m_txLineUb+1; i<=Ar.m_maxTxLineUb; i++)
					{
						m_btOpen[i].SuspendLayout();
						m_btOpen[i].Width	= 0;
						m_btOpen[i].Height	= 0;
						m_btOpen[i].Left	= 0;
						m_btOpen[i].Top		= 0;
						m_btOpen[i].ResumeLayout();

						m_lbLine[i].SuspendLayout();
						m_lbLine[i].Width	= 0;
						m_lbLine[i].Height	= 0;
						m_lbLine[i].Left	= 0;
						m_lbLine[i].Top		= 0;
						m_lbLine[i].ResumeLayout();

					} // for: i
				} // if: 前回より行数が減ったので不要になったコントロールを見えなくする
				m_ar.m_txLineUbSave	= m_ar.m_txLineUb;


				// ----------------------------------------------------------------
				// ここからがアウトライン本文の表示

				// txLineの色を設定する
 
				if(m_ar.IsFlag(m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex, Ar.m_findFlagIndex, Ar.m_findFlagFound))
					m_txLine.BackColor		= Color.HotPink;
				else if(m_ar.IsFlag(m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagSelect))
					m_txLine.BackColor		= SystemColors.InactiveCaption;
				else
					m_txLine.BackColor		= SystemColors.InactiveBorder;

				// txLineのテキスト等を設定する
				m_txLine.ForeColor	= m_ar.m_lineInfo[m_ar.m_txIndex].m_green ? Color.Green : SystemColors.WindowText;
				int txArIndex		= m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex;
				// Text of the cursor item without its prefix; this is what both boxes should show.
				string txString		= m_ar.GetAt(txArIndex).Substring(Ar.m_prefixLength);
				// The boxes are reset only when the cursor item or its text changed since the last
				// pass. Resetting them on every repaint would move the caret and lose the
				// selection while the user types.
				if(m_ar.m_arIndexSave != txArIndex  ||  m_ar.m_arTextSave != txString)
				{
					m_ar.m_arIndexSave	= txArIndex;
					m_ar.m_arTextSave	= txString;
					m_txLine.Text	= txString;

					if(m_txText.Text != m_txLine.Text)
					{
						// The body is replaced only when it differs, and is then scrolled to its
						// start.
						m_txText.Text	= m_txLine.Text;
						TxTextScrollToTop();
					}
				}

				int txX	= m_ar.m_h * m_ar.m_lineInfo[m_ar.m_txIndex].m_indent;
				m_txLine.SuspendLayout();
				m_txLine.Left		= m_lbLineRect.Left + txX;
				// The heading box sits exactly over the cursor row: its top is the margin plus m_h
				// times the cursor row, for example row 3 at 20 pixels gives 60 below the top.
				m_txLine.Top		= m_r.Top + m_ar.m_h * m_ar.m_txIndex;
				m_txLine.Width		= m_lbLineRect.Width - txX;
				m_txLine.Height		= m_ar.m_h;
				m_txLine.ResumeLayout();
				m_txLine.Refresh();

				// txTextを設定する
				m_txText.SuspendLayout();
				m_txText.Left		= m_txTextRect.Left;
				m_txText.Top		= m_txTextRect.Top;
				m_txText.Width		= m_txTextRect.Width;
				m_txText.Height		= m_txTextRect.Height;
				m_txText.ResumeLayout();
				m_txText.Refresh();

				// 注意：見出しキー押しでこれをオフにする
				if(m_ar.m_bFocusTxText)
				{
					// Focus follows m_bFocusTxText rather than whichever box last had it, so every
					// repaint restores the side the user chose.
					if( ! m_txText.Focused)
						m_txText.Focus();
				}
				else
				{
					if( ! m_txLine.Focused)
						m_txLine.Focus();
				}

				// コントロールのイベントハンドラを再設定する
				m_txLine.TextChanged	+= m_txLine_TextChangedEventHandler;
				// Handlers are restored only after all text is set. The time recorded next lets
				// IsPaintDelay drop key and wheel input that arrives too soon after a paint.
				m_txText.TextChanged	+= m_txText_TextChangedEventHandler;
				m_txLine.MouseDown		+= m_txLine_MouseDownMouseEventHandler;

				// 最終キー押し時刻をセットする
				m_ar.m_lastKeyDown = System.DateTime.Now;

				// インペイントフラグをオフにする
				m_ar.m_bInPaint	= false;

			}	// if(WindowState == FormWindowState.Minimized) ... else
		}

		/// <summary>
		/// Only normal-state resizes are handled. Height is capped to the primary screen's working
		/// area, and the outline pane to two thirds of the width, for example 600 pixels in a
		/// 900-pixel window.
		/// </summary>
		private void Form1_SizeChanged(object sender, EventArgs e)
		{
			if(WindowState != FormWindowState.Normal)
				return;

			if(this.Height > Screen.PrimaryScreen.WorkingArea.Height)
				this.Height = Screen.PrimaryScreen.WorkingArea.Height;

			int m = this.Width * 2 / 3;
			if(panel1.Width > m)
				panel1.Width = m;

			// 再描画する
			this.Invalidate();
		}

		/*
		 * The save prompt and the registry write happen once, before the window closes: the close
		 * box and Alt+F4 ask in Form1_FormClosing, toolbar Exit asks in Dispose. If the user
		 * cancels the save prompt, this returns false and the form stays open.
		 */
		private bool SaveAndPutRegistry()
		{
			// m_bDisposed makes this run once, so closing from the close box and then disposing
			// does not ask a second time or rewrite the registry.
			if(m_ar.m_bDisposed == false)
			{
				// 変更されていて、「OK」が押されて、名前がつけられなかったならファイルは閉じない。
				if( ! SaveIfModified())
					return false;

				// レジストリの書き換え
				PutRegistryValues();

				// m_bDisposedをオンにする
				m_ar.m_bDisposed	= true;
			}
			return true;
		}

		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling the close keeps the window open when the user chose Cancel or a save
			// failed.
			e.Cancel	= ! SaveAndPutRegistry();
		}

		protected override void Dispose( bool disposing )
		{
			// Also called directly by toolBarExit_ClickSub with disposing true. Any exception is
			// shown in a message box instead of being thrown.
			try
			{
				// If the user cancels the save prompt, this returns before base.Dispose.
				if( ! SaveAndPutRegistry())
					return;

				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
					// The version dialog is disposed with the form, not left to Mono's finalizer.
					m_ar.m_EnbVersion.Dispose();
				}
				// base.Dispose is reached only after a successful save-and-registry step.
				base.Dispose( disposing );
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Dispose");
			}
		}

        #region ファイルメニューのイベントハンドラ
		/// <summary>
		/// Entry point. The named mutex limits the program to one running instance per name.
		/// </summary>
		[STAThread]
		static void Main(string[] args)	// [test]2002.12.14.アーギュメント追加
		{
			bool Onlyone;
			// initiallyOwned is true, so the first process owns the mutex at once; Onlyone is
			// false when another process already created a mutex with this name.
			mutex = new Mutex(true, APPNAME, out Onlyone);

			if(!Onlyone)
			{
				// 2個目が通った場合の処理を書く。
				MessageBox.Show(null, "e-NoteBook、はすでに使用中です。", 
					APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				string arg = "";
				if(args.Length > 0)
					arg = args[0];

				// Only the first command-line argument is passed on; any further ones are ignored.
				Application.Run(new Form1(arg));
				mutex.ReleaseMutex();
			}
		}
        #endregion

		private void GetRegistryValues()
		{
			// The key is opened read-only here and reopened writable only for the first-run date
			// below; it is created when absent.
			RegistryKey rkApp	= Registry.CurrentUser.OpenSubKey(m_registryName);

			if(rkApp == null)
				rkApp = Registry.CurrentUser.CreateSubKey(m_registryName);

			Rectangle r	= Screen.GetWorkingArea(this);
			// The default window is the working area shrunk by a twentieth on each side: a
			// 1920-pixel-wide area loses 96 pixels per side and gives 1728. The outline pane
			// defaults to 2/5 of that width.
			r.Inflate(-r.Width/20, -r.Height/20);
			
			Left					= (int)rkApp.GetValue(m_leftKey,		r.Left);
			Top						= (int)rkApp.GetValue(m_topKey,			r.Top);
			Width					= (int)rkApp.GetValue(m_widthKey,		r.Width);
			Height					= (int)rkApp.GetValue(m_heightKey,		r.Height);
			// A missing state value gives 0, which is FormWindowState.Normal.
			WindowState				= (FormWindowState)rkApp.GetValue(m_stateKey, 0);
			panel1.Width			= (int)rkApp.GetValue(m_splitKey,		r.Width*2/5);
			storedPageSettings.Margins.Left			= (int)rkApp.GetValue(m_marginsLeftKey,		100);
			storedPageSettings.Margins.Top			= (int)rkApp.GetValue(m_marginsTopKey,		100);
			storedPageSettings.Margins.Right		= (int)rkApp.GetValue(m_marginsRightKey,	100);
			storedPageSettings.Margins.Bottom		= (int)rkApp.GetValue(m_marginsBottomKey,	100);
			// Equals(1) compares the boxed registry value, so any value other than the integer 1
			// reads as off. Defaults: numbering, the selection options and close-forward start on;
			// button marks and English start off.
			m_ar.m_bPrintNumberOption			= (rkApp.GetValue(m_numberOptionKey,	1)).Equals(1);
			m_ar.m_bPrintButtonOption			= (rkApp.GetValue(m_buttonOptionKey,	0)).Equals(1);
			m_ar.m_bPrintEnglishOption			= (rkApp.GetValue(m_englishOptionKey,	0)).Equals(1);
			m_ar.m_bPrintBunsyoOption			= (rkApp.GetValue(m_printBunsyoOptionKey,		1)).Equals(1);
			m_ar.m_bNoPrintContentsOption		= (rkApp.GetValue(m_noPrintContentsOptionKey,	1)).Equals(1);
			m_ar.m_bCloseForwardOption			= (rkApp.GetValue(m_closeForwardOptionKey,		1)).Equals(1);

			// 画面フォント
			string name	= (string)(rkApp.GetValue(m_fontNameKey,	"ＭＳ Ｐ明朝"));
			// Sizes are stored as points times 100: the default 1000 becomes 10 points, and a
			// stored 1050 becomes 10.5.
			float size	= (int)(rkApp.GetValue(m_fontSizeKey,	1000));
			size		= size / 100;
			m_ar.m_font	= new Font(name, size);
			// ApplyFontSub pushes the font into both boxes and every label and recomputes the row
			// height.
			ApplyFontSub();

			// 印刷フォント
			name			= (string)(rkApp.GetValue(m_printFontNameKey,	"ＭＳ Ｐ明朝"));
			size			= (int)(rkApp.GetValue(m_printFontSizeKey,		1000));
			size			= size / 100;
			m_ar.m_printFont= new Font(name, size);

			// MRU
			m_ar.m_fileMru.ReadRegistry();  
			// The file MRU and the find and replace histories are each loaded by their own objects
			// from the registry.
			m_ar.m_find.m_findMru.ReadRegistry();
			m_ar.m_find.m_replaceMru.ReadRegistry();	

			// バージョン
			m_ar.m_EnbVersion.textBoxUserId.Text		= (string)(rkApp.GetValue(m_stringKey,	""));
			// The stored number is kept minus a fixed offset; it is added back here and subtracted
			// again in PutRegistryValues. Zero means no value, and then the field stays empty.
			int i		= (int)(rkApp.GetValue(m_numberKey,	0));
			if(i==0)
				m_ar.m_EnbVersion.textBoxPassword.Text	= "";
			else
			{
				i += 58294;
				m_ar.m_EnbVersion.textBoxPassword.Text  = i.ToString();
			}

			// 初回使用日
			if(ENoteBookLicense.ENoteBookUserKey(m_ar.m_EnbVersion.textBoxUserId.Text) != m_ar.m_EnbVersion.textBoxPassword.Text)
			{
				// When ENoteBookUserKey of the stored string does not equal the stored number,
				// both fields are cleared.
				m_ar.m_EnbVersion.textBoxUserId.Text	= "";
				m_ar.m_EnbVersion.textBoxPassword.Text	= "";
			}

			int year	= (int)(rkApp.GetValue(m_yearKey,	1));
			int month	= (int)(rkApp.GetValue(m_monthKey,	1));
			int day		= (int)(rkApp.GetValue(m_dayKey,	1));
			// On first run the current date is recorded through a writable handle; on later runs
			// the stored year, month and day are rebuilt into m_startDate.
			if(year == 1)
			{
				m_ar.m_startDate	= System.DateTime.Now;
				year	= m_ar.m_startDate.Year;
				month	= m_ar.m_startDate.Month;
				day		= m_ar.m_startDate.Day;
				rkApp	= Registry.CurrentUser.OpenSubKey(m_registryName, true);
				rkApp.SetValue(m_yearKey,		year);
				rkApp.SetValue(m_monthKey,	month);
				rkApp.SetValue(m_dayKey,		day);
			}
			else
				m_ar.m_startDate	= new System.DateTime(year, month, day);
		}

		private void PutRegistryValues()
		{
			try
			{
				// A key that cannot be opened writable leaves this method silently, and any
				// exception while writing is shown in a message box.
				RegistryKey rkApp		= Registry.CurrentUser.OpenSubKey(m_registryName, true);

				// 分解できないファイルを読み込んだとき書き込みエラーになるのでトラップ
				if(rkApp != null)
				{
					// 通常と最大化アイコンと最小化アイコンの切分
					if(WindowState == FormWindowState.Normal)
					{
						// Position and size are saved only in the normal state, so a maximized or
						// minimized window keeps the last normal bounds for the next start.
						rkApp.SetValue(m_leftKey,		this.Left);
						rkApp.SetValue(m_topKey,		this.Top);
						rkApp.SetValue(m_widthKey,	this.Width);

						// Height is rewritten only when it falls outside a 30-pixel band above the
						// stored value: with 600 stored, 620 is not saved but 640 is.
						int	cy = (int)rkApp.GetValue(m_heightKey,	480);

						if(this.Height < cy || this.Height > cy+30)
							rkApp.SetValue(m_heightKey,	this.Height);
					}
					rkApp.SetValue(m_stateKey,	(int)this.WindowState);

					// A zero-width outline means F9 has hidden it, so the width saved before
					// hiding is stored instead.
					if(panel1.Width == 0)
						rkApp.SetValue(m_splitKey,	m_ar.m_split);
					else
						rkApp.SetValue(m_splitKey,	panel1.Width);

					if(storedPageSettings != null)
					{
						rkApp.SetValue(m_marginsLeftKey,	storedPageSettings.Margins.Left);
						rkApp.SetValue(m_marginsTopKey,	storedPageSettings.Margins.Top);
						rkApp.SetValue(m_marginsRightKey,	storedPageSettings.Margins.Right);
						rkApp.SetValue(m_marginsBottomKey,	storedPageSettings.Margins.Bottom);
					}
					rkApp.SetValue(m_numberOptionKey,	BoolToInt(m_ar.m_bPrintNumberOption));
					rkApp.SetValue(m_buttonOptionKey,	BoolToInt(m_ar.m_bPrintButtonOption));
					rkApp.SetValue(m_englishOptionKey,	BoolToInt(m_ar.m_bPrintEnglishOption));
					rkApp.SetValue(m_printBunsyoOptionKey,	BoolToInt(m_ar.m_bPrintBunsyoOption));
					rkApp.SetValue(m_noPrintContentsOptionKey,	BoolToInt(m_ar.m_bNoPrintContentsOption));
					rkApp.SetValue(m_closeForwardOptionKey,	BoolToInt(m_ar.m_bCloseForwardOption));
					rkApp.SetValue(m_fontNameKey,	m_ar.m_font.Name);
					// Sizes are stored times 100 and truncated to an integer: 10.5 points becomes
					// 1050.
					rkApp.SetValue(m_fontSizeKey,	(int)(m_ar.m_font.SizeInPoints * 100));
					rkApp.SetValue(m_printFontNameKey,		m_ar.m_printFont.Name);
					rkApp.SetValue(m_printFontSizeKey,	(int)(m_ar.m_printFont.SizeInPoints * 100));
					m_ar.m_fileMru.WriteRegistry();	
					m_ar.m_find.m_findMru.WriteRegistry();
					m_ar.m_find.m_replaceMru.WriteRegistry();

					// バージョン
					rkApp.SetValue(m_stringKey,	m_ar.m_EnbVersion.textBoxUserId.Text);
					if(m_ar.m_EnbVersion.textBoxPassword.Text == "")
						rkApp.SetValue(m_numberKey,	0);
					else
					{
						// Text that is not a number throws here; the catch below reports it, and
						// the MRU and other values already written stay written.
						int number	= Convert.ToInt32(m_ar.m_EnbVersion.textBoxPassword.Text) - 58294;
						rkApp.SetValue(m_numberKey,	number);
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "PutRegistryValues");
			}
		}

		private int BoolToInt(bool b)
		{
			// Converts an option to the 0 or 1 that GetRegistryValues compares against.
			if(b)
				return 1;
			else
				return 0;
		}

		#region 本文テキストコンテキストメニューのイベントハンドラ

		private void contextMenuTxText_Popup(object sender, System.EventArgs e)
		{
			menuItemTxTextUndo.Enabled		= m_txText.CanUndo;
			menuItemTxTextRedo.Enabled		= m_txText.CanRedo;
			menuItemTxTextCut.Enabled		= m_txText.SelectionLength > 0;
			menuItemTxTextCopy.Enabled		= m_txText.SelectionLength > 0;
			// Paste is enabled only for Unicode text without the delimiter character; passing
			// false keeps IsValidClipboardData from showing its message while the menu opens.
			menuItemTxTextPaste.Enabled		= IsValidClipboardData(false);
		}

		private void menuItemTxTextUndo_Click(object sender, System.EventArgs e)
		{
			RichTextBoxUndo(m_txText);
		}

		private void menuItemTxTextRedo_Click(object sender, System.EventArgs e)
		{
			RichTextBoxRedo(m_txText);
		}

		private void menuItemTxTextCut_Click(object sender, System.EventArgs e)
		{
			RichTextBoxCut(m_txText);
		}

		private void menuItemTxTextCopy_Click(object sender, System.EventArgs e)
		{
			RichTextBoxCopy(m_txText);
		}

		private void menuItemTxTextPaste_Click(object sender, System.EventArgs e)
		{
			RichTextBoxPaste(m_txText);
		}

		private void menuItemTxTextSelectAll_Click(object sender, System.EventArgs e)
		{
			RichTextBoxSelectAll(m_txText);
		}

		private void menuItemTxTextPrint_Click(object sender, System.EventArgs e)
		{
			// Prints only the body: the selection, or the whole text when nothing is selected. No
			// contents page is printed.
			TxTextSetPrintArray();
			PrintSub(false);
		}

		private void menuItemTxTextPrintPreview_Click(object sender, System.EventArgs e)
		{
			TxTextSetPrintArray();
			PrintPreviewSub(false);
		}

		private void TxTextSetPrintArray()
		{
			// Builds a one-entry print array from the body, replacing whatever ArToPrintArray left
			// there.
			m_ar.m_printArray.RemoveAll();

			// 印刷対象文字列
			string s;
			// For example, "a\r\nb\nc" is first made "a\nb\nc" and then "a\r\nb\r\nc", so every
			// line ends in CRLF whatever mix it started with.
			if(m_txText.SelectionLength > 0)
				s	= m_txText.Text.Substring(m_txText.SelectionStart, m_txText.SelectionLength);
			else
				s	= m_txText.Text;

			// "\r\n" を "\n" に置換する（Wordからコピーすると"\n"だけになっている場合があるので）
			s	= s.Replace("\r\n", "\n");

			// "\n" を "\r\n" に置換する（TextBoxとClipboardの問題）
			s	= s.Replace("\n", "\r\n");

			// PrintArrayを作る
			m_ar.m_printArray.Add("0 " + s);
		}

		private void menuItemTxTextHelp_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(
				"本文の一部を選択して印刷すると選択した範囲を印刷できます。\r\n選択するには印刷する範囲をマウスでドラッグします。",
				"選択範囲の印刷ヘルプ", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		
		/*
		 * index 以前にある最後の区切り文字のインデックスを返す
		 */
		private int IndexOfBackwardDelimiter(string s, int index)
		{
			// Start of the word at index: the later of the last whitespace and the last non-ASCII
			// character. Both searches give -1 when nothing is found, so the caller's +1 gives
			// position 0.
			int index1	= IndexOfWhiteSpace(s, index, false);
			int index2	= IndexOfKanji(s, index, false);

			return (index2 > index1) ? index2 : index1;
		}

		/*
		 * index 以降にある最初の区切り文字のインデックスを返す
		 */
		private int IndexOfForwardDelimiter(string s, int index)
		{
			// End of the word: the earlier of the next whitespace and the next non-ASCII
			// character. Both searches give s.Length when nothing is found.
			int index1	= IndexOfWhiteSpace(s, index, true);
			int index2	= IndexOfKanji(s, index, true);

			return (index2 < index1) ? index2 : index1;
		}

		private int IndexOfWhiteSpace(string s, int index, bool bForward)
		{
			// 空白文字
			string  delimiters	= " \r\n\t\u3000";
			// The set includes the ideographic space, so a full-width space also ends a word.
			char[]	seps		= delimiters.ToCharArray();

			// 検索
			if(bForward)
			{
				index	= s.IndexOfAny(seps, index);
				// Forward searches report s.Length when no whitespace follows; backward ones
				// report -1 when none precedes.
				if(index < 0)
					return s.Length;
				else
					return index;
			}
			else
				return s.LastIndexOfAny(seps, index);
		}

		/// <summary>
		/// Any character above code 127 counts, not only kanji, so Japanese text next to a URL ends
		/// it. The search includes index itself; when nothing is found, a forward search returns
		/// s.Length and a backward one returns -1.
		/// </summary>
		private int IndexOfKanji(string s, int index, bool bForward)
		{
			int i;

			if(bForward)
			{
				for(i=index; i<=s.Length-1; i++)
					if(s[i] > 127)
						return i;
			}
			else
			{
				for(i=index;	i>=0;	i--)
					if(s[i] > 127)
					return i;
			}

			return i;
		}
		
		/// <summary>
		/// Checks the part before the first colon against known URL schemes, ignoring case; it must
		/// match a whole scheme name, so "http" passes but "htt" does not.
		/// </summary>
		private bool IsValidUrl(string s)
		{
			// 識別記号
			string[]	protocol	= {
										"ftp", 
										"http", 
										"gopher", 
										"mailto", 
										"news", 
										"nntp", 
										"telnet", 
										"wais", 
										"file", 
										"prospero", 
										"https"
									};
		
			int i;
			int ub	= protocol.GetUpperBound(0);

			for( i=0; i<=ub; i++)
				if(s.ToLower() == protocol[i])
					return true;

			return false;
		}

		private bool DetectUrl(MouseEventArgs e)
		{
			int index	= m_txText.GetCharIndexFromPosition(new Point(e.X, e.Y));
			// A click past the end of the text reports an index outside the text and is ignored.
			if(index<0 || index>=m_txText.TextLength)
				return false;

			int wordBegin	= IndexOfBackwardDelimiter(m_txText.Text, index) + 1;
			int wordEnd	= IndexOfForwardDelimiter(m_txText.Text, index) - 1;

			// Clicking on a delimiter itself leaves an empty word.
			if(wordBegin > wordEnd)
				return false;

			string keyword = m_txText.Text.Substring(wordBegin, wordEnd-wordBegin+1);

			// 最初の":"で分割する
			int index2	= keyword.IndexOf(":");
			if(index2 < 0)
				return false;

			// 有効な識別記号かどうか調べる
			if( ! IsValidUrl(keyword.Substring(0, index2)) )
				return false;

			// 識別記号に続く文字列があるかどうか調べる
			if(keyword.Length-1 <= index2)
				return false;

			// fileの場合ファイル名が指定されているかどうか調べる
			if(keyword.Substring(0, index2).ToLower() == "file")
			{
				// For file URLs the end is searched again using whitespace only, so non-ASCII
				// characters in a path stay part of the link.
				wordEnd	= IndexOfWhiteSpace(m_txText.Text, index, true) - 1;
				keyword = m_txText.Text.Substring(wordBegin, wordEnd-wordBegin+1);
			}

			// Link returns false when the user declines or the open fails; the mouse-down handler
			// then goes on as an ordinary click.
			return Link(keyword);
		}

		private void m_txText_MouseDown(object sender, MouseEventArgs e)
		{
			// A click that opened a link does nothing else.
			if(DetectUrl(e))
				return;
 
			// バックグラウンドのControlの色を黒くするために必要
			m_ar.m_bFocusTxText	= true;
			// Clicking the body clears the outline selection and makes the next repaint focus the
			// body.
			m_ar.RemoveSelectFlags();
			this.Invalidate();
		}

		#endregion

		#region 目次テキストコンテキストメニューのイベントハンドラ

		private void contextMenuTxLine_Popup(object sender, System.EventArgs e)
		{
			menuItemTxLineUndo.Enabled		= m_txLine.CanUndo;
			menuItemTxLineRedo.Enabled		= m_txLine.CanRedo;
			menuItemTxLineCut.Enabled		= m_txLine.SelectionLength > 0;
			menuItemTxLineCopy.Enabled		= m_txLine.SelectionLength > 0;
			menuItemTxLinePaste.Enabled		= IsValidClipboardData(false);
		}

		private void menuItemTxLineUndo_Click(object sender, System.EventArgs e)
		{
			RichTextBoxUndo(m_txLine);
		}

		private void menuItemTxLineRedo_Click(object sender, EventArgs e)
		{
			RichTextBoxRedo(m_txLine);
		}

		private void menuItemTxLineCut_Click(object sender, System.EventArgs e)
		{
			RichTextBoxCut(m_txLine);
		}

		private void menuItemTxLineCopy_Click(object sender, System.EventArgs e)
		{
			RichTextBoxCopy(m_txLine);
		}

		private void menuItemTxLinePaste_Click(object sender, System.EventArgs e)
		{
			RichTextBoxPaste(m_txLine);
		}

		/// <summary>
		/// Shows the calendar for inserting a date. The first time it is set to today; after that
		/// it keeps the last date chosen.
		/// </summary>
		private void menuItemTxLineDateTime_Click(object sender, System.EventArgs e)
		{
            // 1回目は近くに日付挿入ウインドウがないのでこちらの処理になる。
            if(!m_ar.m_monthCalendar1Used)
			{
				monthCalendar1.SelectionStart	= System.DateTime.Now.Date;
				monthCalendar1.SelectionEnd		= System.DateTime.Now.Date;
				m_ar.m_monthCalendar1Used		= true;
			}

			monthCalendar1.Visible			= true;
			monthCalendar1.Focus();
		}

		/// <summary>
		/// Pastes the chosen date into the focused side, using the third long-date string the
		/// current culture gives. A multi-day selection only shows a warning. Also called with null
		/// arguments from monthCalendar1_KeyDown.
		/// </summary>
		private void monthCalendar1_DateSelected(object sender, DateRangeEventArgs e)
		{
			// マウスダブルクリック
			if( ! monthCalendar1.SelectionStart.Equals(monthCalendar1.SelectionEnd))
				MessageBox.Show("複数の日が選択されています。日を選択してください。");

			else if(m_ar.m_txIndex >= 0  &&  m_ar.m_txIndex <= m_ar.m_txLineUb)
			{
				string[] s = monthCalendar1.SelectionStart.GetDateTimeFormats('D');
				PasteText(s[2]);
			}

			monthCalendar1.Visible = false;
			this.Invalidate();
		}

		/// <summary>
		/// Return inserts only today's date; other dates must be picked with the mouse, which
		/// raises DateSelected. Escape hides the calendar without inserting.
		/// </summary>
		private void monthCalendar1_KeyDown(object sender, KeyEventArgs e)
		{
			// キーボードを使い、月カレンダーに「Return」
			if(e.KeyCode==Keys.Return)
			{
				DateTime dt = monthCalendar1.SelectionStart;
				if( ! dt.Equals(System.DateTime.Now.Date))
                {
					MessageBox.Show("今日以外の日付を挿入するにはマウスを使用してください。");
					monthCalendar1.Visible = false;
					this.Invalidate();
				}
                else
					monthCalendar1_DateSelected(null,null);
			}
			else if(e.KeyCode==Keys.Escape)
			{
				monthCalendar1.Visible = false;
				this.Invalidate();
			}
		}

		private void m_txLine_MouseDown(object sender, MouseEventArgs e)
		{
			// A click in the heading box makes the outline the focused side for the next repaint.
			m_ar.m_bFocusTxText = false;
		}

		private void m_txLine_MouseWheel(object sender, MouseEventArgs e)
		{
			CommonMouseWheel(e);
		}

		#endregion

		/// <summary>
		/// Scrolls three lines per wheel notch. Downward it stops at Maximum - LargeChange + 1, for
		/// example 61-16+1 = 46; upward it stops at 0. m_scrollbarValue is left alone, so the
		/// cursor stays on its item while the view moves.
		/// </summary>
		private void CommonMouseWheel(MouseEventArgs e)
		{
			// 画面再表示で処理が間に合わないで処理が残存するのを防ぐ
			if(IsPaintDelay())
				return;

			int i	= vScrollBar1.Value;
			if( e.Delta < 0 )
			{
				i += 3;
				// For example, Maximum 61 and LargeChange 16 cap a downward scroll at 46.
				if(i > vScrollBar1.Maximum - vScrollBar1.LargeChange + 1)
					i = vScrollBar1.Maximum - vScrollBar1.LargeChange + 1;
			}
			else if( e.Delta > 0 )
				i -= 3;
			else
				return;

			// スクロールバーの場合、負の値を設定するとラウタイムエラーとなる。
			if(i < 0)
				i = 0;

			vScrollBar1.Value = i;
			this.Invalidate();
		}

		#region ラベルのイベントハンドラ

		/// <summary>
		/// Clicking a heading moves the cursor to that row, makes the outline the focused side and
		/// clears the selection.
		/// </summary>
		private void m_lbLine_MouseDown(object sender, MouseEventArgs e)
		{
			// クリックされたアウトライン画面のインデックスを求める
			int i				= LbLineIndex(sender);
			if(i < 0)
				return;

			// マウスが押されていたら、フォーカスをアウトライン側に移す
			if( e.Button == MouseButtons.Left		||
				e.Button == MouseButtons.Right	||		//消さないこと（一太郎との共存）
				e.Button == MouseButtons.Middle)		//消さないこと
			{
				m_ar.m_bFocusTxText = false;
				ChangeTxIndex(i);
				m_ar.RemoveSelectFlags();
				this.Invalidate();
			}
		}

		/*
		 * クリックされたアウトライン画面のインデックスを求める
		 */
		private int LbLineIndex(object sender)
		{
			// Maps a clicked label back to its screen row by reference; a label from a hidden row
			// gives -1.
			for(int i=0; i<=m_ar.m_txLineUb; i++)
				if(sender.Equals(m_lbLine[i]))
					return i;

			return -1;
		}
		#endregion

		#region ボタンメニューのイベントハンドラ

		private void contextMenuBtOpen_Popup(object sender, System.EventArgs e)
		{
			// The target is the item whose status label was last pressed; with none, the items
			// keep their previous enabled states.
			int arIndex = m_ar.ArIndexFromBtOpen_MouseDownIndex();
			if(arIndex < 0)
				return;

			// undo
			if(m_ar.m_undo.UndoAble())
				menuItemBtOpenUndo.Enabled	= true;
			else
				menuItemBtOpenUndo.Enabled	= false;

			// redo
			if(m_ar.m_undo.RedoAble())
				menuItemBtOpenRedo.Enabled	= true;
			else
				menuItemBtOpenRedo.Enabled	= false;

			// cut, copy, delete
			if(m_ar.IsFlag(arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagSelect))
			{
				// Cut, copy and delete act on the selection, so they are offered only when the
				// pressed item is part of it.
				menuItemBtOpenCopy.Enabled		= true;
				menuItemBtOpenCut.Enabled		= true;
				menuItemBtOpenDelete.Enabled	= true;
			}
			else
			{
				menuItemBtOpenCopy.Enabled		= false;
				menuItemBtOpenCut.Enabled		= false;
				menuItemBtOpenDelete.Enabled	= false;
			}

			// paste
			IDataObject data				= Clipboard.GetDataObject() ?? new DataObject();	// Mono returns null for an empty clipboard
			// Outline paste needs an item copied by this program in the private format; plain text
			// on the clipboard leaves it disabled.
			EnbMyNewObject oMyNewObject	= (EnbMyNewObject) data.GetData(myFormat.Name);
			if(oMyNewObject == null)
				menuItemBtOpenPaste.Enabled	= false;
			else
				menuItemBtOpenPaste.Enabled = true;
		}

		// UNDO
		private void menuItemBtOpenUndo_Click(object sender, System.EventArgs e)
		{
			// Outline undo and redo restore m_ar snapshots; the selection is cleared because its
			// flags may not match the restored items.
			m_ar.m_undo.Undo(m_ar);
			m_ar.RemoveSelectFlags();
			this.Invalidate();
		}

		private void menuItemBtOpenRedo_Click(object sender, System.EventArgs e)
		{
			m_ar.m_undo.Redo(m_ar);
			m_ar.RemoveSelectFlags();
			this.Invalidate();
		}

		private void menuItemBtOpenCut_Click(object sender, System.EventArgs e)
		{
			// The cut removes the selected items from m_ar and puts them on the clipboard;
			// parents' status marks are then recomputed from their remaining children.
			menuItemBtOpenCopy_ClickSub(true, false);

			// マウスによる罫線の変形から影響を受けないために解除する
			m_ar.RemoveSelectFlags();

			// 親の標識
			m_ar.SetParentsStatusFlag();

			// 再描画
			this.Invalidate();
		}

		private void menuItemBtOpenCopy_Click(object sender, System.EventArgs e)
		{
			menuItemBtOpenCopy_ClickSub(false, false);

			// マウスによる罫線の変形から影響を受けないために解除する
			m_ar.RemoveSelectFlags();

			// 再描画
			this.Invalidate();
		}

		/// <summary>
		/// Extracts the selected items as a string and, unless bDelete is set, places it on the
		/// clipboard in the private format. Nothing happens unless the pressed item is selected.
		/// With bCut set, an undo snapshot is taken before the extraction.
		/// </summary>
		private void menuItemBtOpenCopy_ClickSub(bool bCut, bool bDelete)
		{
			// クリップボード用メモリ　プロパティを初期化する
			EnbMyNewObject data		= new EnbMyNewObject();
			// The data object is built before the string is filled in; MyObjectValue is set below,
			// before SetDataObject places it.
			DataObject dataObject	= new DataObject(myFormat.Name, data);

			// 削除対象をArから取り出す
			int arIndex				= m_ar.ArIndexFromBtOpen_MouseDownIndex();
			if(arIndex < 0)
				return;
	
			if(m_ar.IsFlag(arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagSelect))
			{
				// カットならアンドゥ
				if(bCut)
					m_ar.m_undo.Insert(m_ar);

				// 文字列の取り出し
				data.MyObjectValue	= m_ar.ArToString(bCut);

				// クリップに書き込む
				if( ! bDelete)
					Clipboard.SetDataObject(dataObject, true);
			}
		}

		private void menuItemBtOpenPaste_Click(object sender, System.EventArgs e)
		{
			IDataObject iData				= Clipboard.GetDataObject() ?? new DataObject();	// Mono returns null for an empty clipboard
			// Paste returns without change when the clipboard lacks an item in the private format.
			EnbMyNewObject oMyNewObject	= (EnbMyNewObject) iData.GetData(myFormat.Name);
			if(oMyNewObject == null)
				return;

			// 貼り付け対象文字列の取り出し
			string s						= oMyNewObject.MyObjectValue;

			// 挿入する
			int arIndex						= m_ar.ArIndexFromBtOpen_MouseDownIndex();
			if(arIndex < 0)
				return;
			
			// The undo snapshot is taken before the paste, so one undo removes all pasted items.
			m_ar.m_undo.Insert(m_ar);
			m_ar.Paste(arIndex, s);

			// 削除などを元に戻す
			m_ar.RemoveSelectFlags();
			// 親の標識
			m_ar.SetParentsStatusFlag();
			this.Invalidate();
		}

		private void menuItemBtOpenDelete_Click(object sender, System.EventArgs e)
		{
			// Delete takes the cut path with bDelete set: the items leave m_ar and the clipboard
			// is left untouched.
			menuItemBtOpenCopy_ClickSub(true, true);

			// マウスによる罫線の変形で選択しなおしたくないのでマウスイベントを起していないとき選択を解除する
			m_ar.RemoveSelectFlags();

			// 親の標識
			m_ar.SetParentsStatusFlag();

			// 再描画
			this.Invalidate();
		}

		private void menuItemBtOpenAdd_Click(object sender, System.EventArgs e)
		{
			int arIndex		= m_ar.ArIndexFromBtOpen_MouseDownIndex();
			if(arIndex < 0)
				return;

			// After the blank item is inserted, Increment moves the cursor down one row onto it.
			AddItem(arIndex);
			Increment(m_ar.m_btOpenMouseDownIndex);
			this.Invalidate();
		}

		/// <summary>
		/// Opens the pressed item and inserts a blank line right after it, which appears as its
		/// first child; the cursor then moves onto it.
		/// </summary>
		private void menuItemBtOpenNewChild_Click(object sender, System.EventArgs e)
		{
			int arIndex		= m_ar.ArIndexFromBtOpen_MouseDownIndex();
			if(arIndex < 0)
				return;

			// arIndexが表す項目に位開始のマークをセットする
			m_ar.SetFlag(arIndex, Ar.m_openFlagIndex, Ar.m_openFlagOpen);

			// arIndex + 1 の前に、空白の項目を挿入する
			m_ar.InsertBlankLine(arIndex + 1);

			Increment(m_ar.m_btOpenMouseDownIndex);
			this.Invalidate();
		}

		/// <summary>
		/// Chooses where a new sibling goes. If the next line is an end delimiter, the blank goes
		/// after that delimiter. If the item is open, it goes right after the item. Otherwise it
		/// goes after the item's own end delimiter, past all its children.
		/// </summary>
		private void AddItem(int nArIndex)
		{
			if(m_ar.IsEndDelimiter(nArIndex+1))
				m_ar.InsertBlankLine(nArIndex+2);
			else if(m_ar.IsFlag(nArIndex, Ar.m_openFlagIndex, Ar.m_openFlagOpen))
				m_ar.InsertBlankLine(nArIndex+1);
			else
				m_ar.InsertBlankLine(m_ar.MyEndDelimiterIndex(nArIndex)+1);
		}

		/// <summary>
		/// Moves the cursor down one row, or scrolls one line when it is already on the last row.
		/// For example, with rows 0 to 16, row 16 keeps the cursor in place and raises the scroll
		/// value by one.
		/// </summary>
		private void Increment(int i)
		{
			if(i < m_ar.m_txLineUb)
				ChangeTxIndex(i+1);
			else if(i == m_ar.m_txLineUb)
			{
				// m_scrollbarValue follows the scroll bar, so the repaint does not shift the
				// cursor row.
				vScrollBar1.Value	+= 1;
				m_ar.m_scrollbarValue	= vScrollBar1.Value;
			}
		}

		private void menuItemBtOpenComplete_Click(object sender, System.EventArgs e)
		{
			SetStatusFlag(Ar.m_statusFlagComplete);
		}

		private void menuItemBtOpenCancel_Click(object sender, System.EventArgs e)
		{
			SetStatusFlag(Ar.m_statusFlagCancel);
		}

		private void menuItemBtOpenEmergency_Click(object sender, System.EventArgs e)
		{
			SetStatusFlag(Ar.m_statusFlagEmergency);
		}

		private void menuItemBtOpenQuestion_Click(object sender, System.EventArgs e)
		{
			SetStatusFlag(Ar.m_statusFlagQuestion);
		}

		private void menuItemBtOpenNone_Click(object sender, System.EventArgs e)
		{
			SetStatusFlag(Ar.m_statusFlagNone);
		}

		private void menuItemBtOpenClear_Click(object sender, System.EventArgs e)
		{
			ClearStatusFlags();
		}

		/// <summary>
		/// Sets the pressed item's status; parents are refused with a message because their marks
		/// are computed from their children.
		/// </summary>
		private void SetStatusFlag(char c)
		{
			// クリックされたボタンのインデックスを求める
			int arIndex	= m_ar.ArIndexFromBtOpen_MouseDownIndex();
			// A negative index means no item was pressed; the selection is still cleared and
			// parents recomputed.
			if(arIndex >= 0)
			{
				// 親はだめ
				if(m_ar.IsParent(arIndex))
					MessageBox.Show("親の標識は設定できません。親の標識には子の結果が表示されます。");
				else
				{
					// UNDOを作る
					m_ar.m_undo.Insert(m_ar);

					// ステータスを設定する
					m_ar.SetFlag(arIndex, Ar.m_statusFlagIndex, c);
				}
			}

			// 選択標識を解除する（貼り付け位置を決める都合から）
			m_ar.RemoveSelectFlags();

			// 親の標識
			m_ar.SetParentsStatusFlag();

			// 再描画
			this.Invalidate();
		}

		/// <summary>
		/// On a leaf, resets only its own status. On a parent, it asks first and then resets all
		/// its descendants to in progress. Both paths take an undo snapshot.
		/// </summary>
		private void ClearStatusFlags()
		{
			// クリックされたボタンのインデックスを求める
			int arIndex	= m_ar.ArIndexFromBtOpen_MouseDownIndex();
			// The item must lie before the last line, because the next line is inspected.
			if(arIndex >= 0  &&  arIndex < m_ar.GetUpperBound())
			{
				if(m_ar.IsEndDelimiter(arIndex+1))
				{
					m_ar.m_undo.Insert(m_ar);
					m_ar.SetFlag(arIndex, Ar.m_statusFlagIndex, Ar.m_statusFlagNone);
				}
				// すべてクリアする
				else if(MessageBox.Show("この項目のすべての子や孫の標識を「進行中」に戻します。この機能を使うとチェックリストなどを使用前の状態に戻して再利用できます。使用済みのチェックリストなどの結果を残しておきたいときはコピーしたものをお使いください。\r\n\r\nこの項目のすべての子や孫の標識を「進行中」に戻します。よろしいですね？", "再利用：すべての子や孫の標識を「進行中」に戻す", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					m_ar.m_undo.Insert(m_ar);
					m_ar.ClearFamiliesStatusFlags(arIndex);
				}
			}

			// 選択標識を解除する（貼り付け位置を決める都合から）
			m_ar.RemoveSelectFlags();

			// 親の標識
			m_ar.SetParentsStatusFlag();

			// 再描画
			this.Invalidate();
		}

		#endregion

		/*
		 * クリックされたボタンのインデックスを求める
		 */
		private int BtOpenIndex(object sender)
		{
			// Same reference search as LbLineIndex, limited to the visible rows.
			for(int i=0; i<=m_ar.m_txLineUb; i++)
				if(sender.Equals(m_btOpen[i]))
					return i;

			return -1;
		}

		/// <summary>
		/// Records the pressed row and a drag box for MouseMove. Right, middle, Ctrl and Shift
		/// clicks add the item to the selection. A plain left click clears any selection that does
		/// not include it and toggles the item open or closed. Either way the cursor moves to the
		/// pressed row.
		/// </summary>
		private void m_btOpen_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Left		&&
				e.Button != MouseButtons.Right		&&
				e.Button != MouseButtons.Middle)
				return;

			// クリックされたボタンのインデックスを求める
			int index			= BtOpenIndex(sender);
			if(index < 0)
				return;

			// ドラッグ可能範囲を記憶する
			Size dragSize		= SystemInformation.DragSize;
			// The box is the system drag size centred on the press point; MouseMove starts a drag
			// only after the mouse leaves it.
			m_ar.m_dragBoxFromMouseDown = new Rectangle(
				new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
	
			// クリックされたボタンのインデックスを記憶する
			m_ar.m_btOpenMouseDownIndex = index;
	
			// クリックされたボタンに対応するArIndexを求める
			int arIndex		= m_ar.m_lineInfo[index].m_arIndex;
			if(arIndex < 0)
				return;

			// 挿入を考慮して選択フラグを設定
			if(e.Button == MouseButtons.Right			||
				e.Button == MouseButtons.Middle			||
				Control.ModifierKeys == Keys.Control	||
				Control.ModifierKeys == Keys.Shift)
			{
				// An item already selected is not selected again.
				if( ! m_ar.IsFlag(arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagSelect))
					m_ar.SetSelectFlags(arIndex);
			}
			else
			{
				if( ! m_ar.IsFlag(arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagSelect))
					m_ar.RemoveSelectFlags();

				// The cursor also moves to this row below, whichever branch ran.
				m_btOpen_MouseDownChangeOpenCloseSub(index);
			}
			
			ChangeTxIndex(index);
			this.Invalidate();

			return;
		}

		/*
		 *  マウスダウンで項目を開く、閉じる動作を行うルーチン。
		 *  これを単独で使うために引数インデクスを追加した。					
		 */
		public void m_btOpen_MouseDownChangeOpenCloseSub(int nTxIndex)
		{
			// クリックされたボタンに対応するArIndexを求める
			int arIndex		= m_ar.m_lineInfo[nTxIndex].m_arIndex;
			// Rows whose mapping is invalid are ignored.
			if(arIndex < 0)
				return;

			// 開く、閉じるを決める
			if(m_ar.IsFlag(arIndex, Ar.m_openFlagIndex, Ar.m_openFlagOpen))
			{
				// 閉じる
				m_ar.SetFlag(arIndex, Ar.m_openFlagIndex, Ar.m_openFlagClose);
			}
			else
			{
				// 開く
				m_ar.SetFlag(arIndex, Ar.m_openFlagIndex, Ar.m_openFlagOpen);

				// With the close-forward option, opening a parent closes the items after it, so
				// only the newly opened item stays expanded.
				if(m_ar.m_bCloseForwardOption  &&  m_ar.IsParent(arIndex))
					m_ar.CloseForward(arIndex);
			}
		}

		private void m_btOpen_MouseMove(object sender, MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Left		&&
				e.Button != MouseButtons.Right		&&
				e.Button != MouseButtons.Middle)
				return;

			// クリックされたボタンのインデックスを求める
			int index		= BtOpenIndex(sender);
			// Only a press that began on a status label and moved outside its drag box can start a
			// drag.
			if(index < 0)
				return;

			// クリックされたボタンに対応するArIndexを求める
			int arIndex		= m_ar.m_lineInfo[index].m_arIndex;
			if(arIndex < 0)
				return;

			/*
			 * ドラッグを開始する条件
			 * ・DragBoxFromMouseDown がゼロでない
			 * ・クリックされた座標が DragBoxFromMouseDown の外側である
			 * ・クリックされたボタンが選択状態にある
			 */
			if(m_ar.m_dragBoxFromMouseDown != Rectangle.Empty
				&& ! m_ar.m_dragBoxFromMouseDown.Contains(e.X, e.Y))
				if(m_ar.IsFlag(arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagSelect))
				{
					// The label text is only a token for DragEnter's text check; the drop handler
					// moves the selected items from m_ar, not this text.
					m_btOpen[index].DoDragDrop(m_btOpen[index].Text,
						DragDropEffects.Copy | DragDropEffects.Move);
					// マウスを押したままにしていた場合、ドラッグが２回始まるのを防ぐ
					m_ar.m_dragBoxFromMouseDown = Rectangle.Empty;
				}
		}

		private void m_btOpen_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// MouseUp clears the selection only after a plain left click; the clicks that select
			// keep it.
			if(e.Button != MouseButtons.Left		&&
				e.Button != MouseButtons.Right		&&
				e.Button != MouseButtons.Middle)
				return;

			int index		= BtOpenIndex(sender);
			if(index < 0)
				return;

			// クリックされたボタンに対応するArIndexを求める
			int arIndex		= m_ar.m_lineInfo[index].m_arIndex;
			if(arIndex < 0)
				return;

			// 選択を解除する
			if(e.Button == MouseButtons.Right		||
				e.Button == MouseButtons.Middle		||
				Control.ModifierKeys == Keys.Control	||
				Control.ModifierKeys == Keys.Shift)
				return;

			m_ar.RemoveSelectFlags();
			this.Invalidate();
		}

		/// <summary>
		/// Moves the selection to the drop target. The target item is tagged with the drop flag,
		/// the selected items are taken out, and then the tagged item is found again, because
		/// removing items shifts indexes, and the items are pasted there.
		/// </summary>
		private void m_btOpen_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{   
			int index		= BtOpenIndex(sender);
			if(index < 0)
				return;
			// The repaint is queued before the checks, so even a rejected drop redraws the window.
			this.Invalidate();

			int arIndex		= m_ar.m_lineInfo[index].m_arIndex;
			if(arIndex < 0)
				return;

			// 選択されたものにはセットしない
			if(m_ar.IsFlag(arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagSelect))
				return;

			// UNDOを作る
			m_ar.m_undo.Insert(m_ar);    

			// 選択標識をセットする
			m_ar.SetFlag(arIndex, Ar.m_selectFlagIndex, Ar.m_selectFlagDrop);

			// コピーする文字列を取り出す
			string s		= m_ar.ArToString(true);

			// コピー先を探す
			int ub			= m_ar.GetUpperBound();

			for(int i=0; i<=ub; i++)
			{
				// The tag is cleared before pasting, so only one drop flag ever exists. The error
				// box below is reached only if the tagged item was not found after the cut.
				if(m_ar.IsBeginPrefix(i)  &&  m_ar.IsFlag(i, Ar.m_selectFlagIndex, Ar.m_selectFlagDrop))
				{
					// 選択標識を解除する
					m_ar.SetFlag(i, Ar.m_selectFlagIndex, Ar.m_selectFlagNotSelect);

					// 貼り付ける
					m_ar.Paste(i, s);

					// 親の標識
					m_ar.SetParentsStatusFlag();

					// The cursor moves to the row where the drop happened.
					ChangeTxIndex(index);
					return;
				}
			}

			MessageBox.Show("Error:m_btOpen_DragDrop");
		}

		private void m_btOpen_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only drags that carry text, such as the label drags started in MouseMove, are
			// accepted as copies.
			if (e.Data.GetDataPresent(DataFormats.Text))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		#region 印刷メニューのイベントハンドラ

		/// <summary>
		/// The check marks are refreshed from m_ar each time the menu opens, because the registry
		/// may have set these values.
		/// </summary>
		private void contextMenuPrint_Popup(object sender, System.EventArgs e)
		{
			menuItemPrintNumberOption.Checked		= m_ar.m_bPrintNumberOption;
			menuItemPrintButtonOption.Checked		= m_ar.m_bPrintButtonOption;
			menuItemPrintEnglishOption.Checked		= m_ar.m_bPrintEnglishOption;
			menuItemPrintBunsyoOption.Checked		= m_ar.m_bPrintBunsyoOption;
			menuItemNoPrintContentsOption.Checked	= m_ar.m_bNoPrintContentsOption;
		}


		private void menuItemPrintPrint_Click(object sender, System.EventArgs e)
		{
			// Prints the whole outline, or the selection, with its contents page.
			m_ar.ArToPrintArray(false);
			PrintSub(true);
		}

		private void menuItemPrintPrintPreview_Click(object sender, System.EventArgs e)
		{
			m_ar.ArToPrintArray(false);

			// txLine.Focused を印刷プレビューに salvage させない
			m_txLine.Enabled				= false;
			// The boxes are disabled during the modal preview and re-enabled when it closes.
			m_txText.Enabled				= false;

			PrintPreviewSub(true);

			// Window 印刷プレビューを初期状態に戻す
			m_txLine.Enabled		= true;
			m_txText.Enabled		= true;
		}

		private void menuItemPrintPageSetup_Click(object sender, System.EventArgs e)
		{
			try
			{
				PageSetupDialog psd = new PageSetupDialog();
				if(storedPageSettings == null)
					storedPageSettings	= new PageSettings();
				// The dialog edits storedPageSettings directly, so the new margins reach the next
				// print and are saved by PutRegistryValues.
				psd.PageSettings	= storedPageSettings;
				// Margins プロパティは常に hundredths-of-an-inch 単位。EnableMetric でダイアログが mm と換算する
				psd.EnableMetric	= true;
				// The dialog returns no result here; it changes storedPageSettings itself.
				psd.ShowDialog();
			}
			catch(Exception ex)
			{
				MessageBox.Show("ページ設定でエラーが発生しました。" + ex.Message);
			}
		}

		private void menuItemPrintFont_Click(object sender, System.EventArgs e)
		{
			FontDialog fd 		= new FontDialog();
			fd.AllowVectorFonts	= false;
			fd.AllowVerticalFonts = false;
			// The largest selectable print font size is 16 points.
			fd.MaxSize			= 16;
			fd.Font				= m_ar.m_printFont;
			if(fd.ShowDialog() != DialogResult.OK)
				return;

			// The font changes only when the dialog is confirmed.
			m_ar.m_printFont	= fd.Font;
		}

		/// <summary>
		/// Writes the outline as text in Shift_JIS encoding: contents first, then the body. The
		/// contents are left out when a selection is printed and the no-contents option is on. On
		/// error the message is shown and the partly written file is closed.
		/// </summary>
		private void menuItemPrintFile_Click(object sender, System.EventArgs e)
		{
			StreamWriter w	= null;
			try
			{
				SaveFileDialog fileDialog	= new SaveFileDialog();
				fileDialog.Title			= "ファイルへ出力";
				fileDialog.Filter			= Ar.m_printFilter;
				fileDialog.InitialDirectory	= Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				string sFile	= System.IO.Path.GetFileNameWithoutExtension(m_ar.m_fileName);
				fileDialog.FileName = sFile;

				if(fileDialog.ShowDialog() == DialogResult.OK)
				{
					w	= new StreamWriter(fileDialog.FileName, false, Encoding.GetEncoding("Shift_JIS"));

					// 目次（選択範囲の印刷で目次を印刷しない設定なら出力しない）
					if( ! m_ar.IsSelected() || ! m_ar.m_bNoPrintContentsOption)
					{
						// ArToPrintArray(true) fills the print array with contents lines, and each
						// one is written out.
						m_ar.ArToPrintArray(true);
						string s;
						while((s = m_ar.m_printArray.ReadLine())!= null)
						{
							w.WriteLine(s);
						}
					}
					// The body lines replace the contents lines in the same print array.
					m_ar.ArToPrintArray(false);

					// 本文
					string s1;
					while((s1 = m_ar.m_printArray.ReadLine())!= null)
					{
						w.WriteLine(s1);
					}
					w.Close();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("ファイルへ出力でエラーが発生しました。" + ex.Message);
				// w is still null when the dialog or the file creation failed.
				EnbArrayFile.CloseAfterFailedWrite(w);
			}
		}

		private void menuItemPrintNumberOption_Click(object sender, System.EventArgs e)
		{
			// Every option item below flips its own check mark and copies it into m_ar, which
			// PutRegistryValues saves.
			menuItemPrintNumberOption.Checked	= !menuItemPrintNumberOption.Checked;
			m_ar.m_bPrintNumberOption			= menuItemPrintNumberOption.Checked;
		}

		private void menuItemPrintButtonOption_Click(object sender, System.EventArgs e)
		{
			menuItemPrintButtonOption.Checked	= !menuItemPrintButtonOption.Checked;
			m_ar.m_bPrintButtonOption			= menuItemPrintButtonOption.Checked;
		}

		private void menuItemPrintEnglishOption_Click(object sender, System.EventArgs e)
		{
			menuItemPrintEnglishOption.Checked	= !menuItemPrintEnglishOption.Checked;
			m_ar.m_bPrintEnglishOption			= menuItemPrintEnglishOption.Checked;
		}

		private void menuItemPrintBunsyoOption_Click(object sender, System.EventArgs e)
		{
			menuItemPrintBunsyoOption.Checked	= !menuItemPrintBunsyoOption.Checked;
			m_ar.m_bPrintBunsyoOption			= menuItemPrintBunsyoOption.Checked;
		}

		private void menuItemNoPrintContentsOption_Click(object sender, System.EventArgs e)
		{
			menuItemNoPrintContentsOption.Checked	= !menuItemNoPrintContentsOption.Checked;
			m_ar.m_bNoPrintContentsOption			= menuItemNoPrintContentsOption.Checked;
		}

		private void menuItemPrintHelp_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(
				"目次を選択して印刷すると選択した範囲を印刷できます。目次" + "\r\n" +
				"を選択するには目次の項目ボタンをマウスの右ボタンでクリックす" + "\r\n" +
				"るかShiftまたはCtrlキーを押したまま目次の項目ボタンをマウス" + "\r\n" +
				"の左ボタンでクリックします。" + "\r\n" +
				"\r\n" +
				"印刷メニューの「選択範囲の見出しの番号を１から始める」を" + "\r\n" +
				"オンにすると選択範囲の印刷で見出しの番号を１から始めます。" + "\r\n" +
				"ファイルに複数のメモ帳やチェックリスト等があり、その内のいくつか" + "\r\n" +
				"を選択して印刷するとき見出しの番号を１から始めたいならオン" + "\r\n" +
				"にしてください。" + "\r\n" +
				"\r\n" +
				"印刷メニューの「選択範囲の印刷では目次を印刷しない」をオン" + "\r\n" +
				"にすると選択範囲の印刷では目次を印刷しません。ファイルに複" + "\r\n" +
				"数のメモ帳やチェックリスト等があり、その内のいくつかを選択して" + "\r\n" +
				"印刷するとき目次が不要ならオンにしてください。" + "\r\n",
				"選択範囲の印刷ヘルプ", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		#endregion

		#region 最近使ったファイルメニューのイベントハンドラ

		/// <summary>
		/// Rebuilds the MRU menu on each opening. Items are inserted at the top from the last index
		/// down, so they end up in order 1 to n: with three entries, index 2 goes in first and
		/// index 0 ends on top.
		/// </summary>
		private void contextMenuMru_Popup(object sender, System.EventArgs e)
		{
			contextMenuMru.MenuItems.Clear();

			int ub	= m_ar.m_fileMru.GetUpperBound();
			for(int i=ub; i>=0; i--)
			{
				string s				= m_ar.m_fileMru.GetAt(i);
				menuItemFileMru[i].Text	= (i+1).ToString() + ". " + s;
				contextMenuMru.MenuItems.Add(0, menuItemFileMru[i]);
			}
		}

		private void menuItemFileMru_Click(object sender, System.EventArgs e)
		{
			for(int i=0; i<=29; i++)
			{
				if(sender == menuItemFileMru[i])
				{
					// An index past the current list end is ignored, but the window still
					// repaints.
					if(i <= m_ar.m_fileMru.GetUpperBound())
					{
						string fileName	= m_ar.m_fileMru.GetAt(i);
						// A file that no longer exists is reported and removed from the list.
						if(File.Exists(fileName))
							toolBarFileOpen_ClickSub(fileName);
						else
						{
							MessageBox.Show(fileName + "は存在しません。");
							m_ar.m_fileMru.RemoveItem(fileName);
						}
					}
					this.Invalidate();
					return;
				}
			}
		}

		/// <summary>
		/// Adds the current time as entry 0 each time the menu opens, then lists entries in order
		/// the same way as the MRU menu.
		/// </summary>
		private void contextMenuCalendar_Popup(object sender, System.EventArgs e)
		{
			// 現在日時を1番目にセットする
			m_ar.m_calendar.AddNow();

			contextMenuCalendar.MenuItems.Clear();

			int ub	= m_ar.m_calendar.GetUpperBound();
			for(int i=ub; i>=0; i--)
			{
				menuItemFileCalendar[i].Text	= (i+1).ToString() + ". " 
					+ m_ar.m_calendar.GetAt(i);
				contextMenuCalendar.MenuItems.Add(0, menuItemFileCalendar[i]);
			}
		}

		private void menuItemFileCalendar_Click(object sender, System.EventArgs e)
		{
			for(int i=0; i<=EnbCalendar.m_maxUb; i++)
			{
				if(sender == menuItemFileCalendar[i])
				{
					if(i <= m_ar.m_calendar.GetUpperBound())
					{
						toolBarCalendar_ClickSub(i);

						// Choosing an entry other than the first is followed by WriteRegistry with
						// that index.
						if(i > 0)
							m_ar.m_calendar.WriteRegistry(i);
					}
					return;
				}
			}
		}
		#endregion

		#region ツールメニューのイベントハンドラ

		private void menuItemLink_Click(object sender, System.EventArgs e)
		{
			// 注意：openFileDialogLink.FileName が空文字列だと暴走する。
			// m_bFocusTxText, not Focused: under Mono the open menu holds the focus.
			if( ! m_ar.m_bFocusTxText)
				MessageBox.Show("本文にフォーカスを移してやり直してください。", "ハイパーリンクを貼り付け");
			else
			{
				// "-" を入れておかないとサブフォルダを開いて帰ってきたときオープンダイアログが消える。
				// ファイルをマウスで指定して帰ってきた場合は私の意図するのと逆であるが無害であるので放置する。
				string s	= "-";	
				openFileDialogLink.FileName	= s;
				if(openFileDialogLink.ShowDialog() == DialogResult.OK)
				{
					s	= openFileDialogLink.FileName;
					// The name "-" coming back means only a folder was chosen, so the folder path
					// becomes the link.
					if(System.IO.Path.GetFileName(s) == "-")
						s	= System.IO.Path.GetDirectoryName(s);

					s	= s.Replace(' ', '*');
					s	= s.Replace('\u3000', '?');
					// Separator adds a newline first when the caret is not at the start of a line,
					// so the link begins its own line.
					PasteText(Separator() + "file:///" + s + "\n\n");
				}
			}
		}

		/// <summary>
		/// Inserts a diary outline for a chosen year at the cursor item; it requires the outline to
		/// be the focused side. The year must be 1 to 9999.
		/// </summary>
		private void menuItemNikki_Click(object sender, System.EventArgs e)
		{
			if(m_ar.m_bFocusTxText)
				MessageBox.Show("目次にフォーカスを移してやり直してください。", "日記帳を貼り付け");
			else
			{
				EnbNikki nikki	= new EnbNikki();

				// 既定値は今年
				nikki.numericUpDown1.Value	= System.DateTime.Now.Year;

				// ダイアログ表示
				if(nikki.ShowDialog() == DialogResult.OK)
				{
					if(nikki.numericUpDown1.Value < 1  ||  nikki.numericUpDown1.Value > 9999)
						MessageBox.Show("1から9999までの値を指定してやり直してください。", "日記帳を貼り付け");
					else
					{
						// 挿入する
						int nArIndex	= m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex;
						// The cursor item must lie before the last line.
						if(nArIndex >= 0  &&  nArIndex < m_ar.GetUpperBound())
							m_ar.InsertNikki(nArIndex, (int) nikki.numericUpDown1.Value);

						this.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Opens a link after the user confirms; No is the default. The current folder is switched
		/// to the documents folder so relative paths resolve there, and to an executable's own
		/// folder for .exe links; it is restored before returning. Returns true only when the link
		/// was handed to the system.
		/// </summary>
		private bool Link(string s)
		{
			bool bRet = true;
			//カレントフォルダを保存する
			string dirName = Directory.GetCurrentDirectory();
			try
			{
				//カレントフォルダをマイドキュメントに切り替える
				Directory.SetCurrentDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
				// file のファイル名を取り出す（MSDOS又はWindows95のハイパーリンクに対応するため）
				if(s.Length>=5  &&  s.Substring(0,5).ToLower() == "file:")
				{
					// '?' と '*' は全角空白と半角空白に置換する
					s	= s.Replace('?', '\u3000');
					// Reverses menuItemLink_Click's replacements: '?' becomes an ideographic space
					// and '*' a space.
					s	= s.Replace('*', ' ');

					//実行形式ならカレントフォルダを設定する
					if (s.Substring(s.Length-4).ToLower()==".exe")
					{
						// file:/// を prefixLength = 8 に置換
						// "file:/" や "file://" を prefixLength = 6, 7 に置換
						int prefixLength	= PrefixLength(s);
						// Without a recognised prefix, the current folder stays at the documents
						// folder.
						if(prefixLength > 0)
							Directory.SetCurrentDirectory(Path.GetDirectoryName(s.Substring(prefixLength)));
					}
				}
				if(MessageBox.Show(this, s + "\r\n\r\nを開きます。よろしいですか？", "ハイパーリンク",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					// Mono の Process.Start はリンクを開かないので、デスクトップの xdg-open に渡す
					if(Environment.OSVersion.Platform == PlatformID.Unix)
						Process.Start("xdg-open", "\"" + s + "\"");
					else
						Process.Start(s);
				}
				else
					bRet = false;
			}
			catch(Exception ex)
			{
				MessageBox.Show(s + "へリンクできません。\r\n" + ex.Message);
				// A failure is reported and counted as not opened, so the click goes on as a
				// normal click.
				bRet = false;
			}
			//カレントフォルダを退避前に戻す
			Directory.SetCurrentDirectory(dirName);
			return bRet;
		}

		private int PrefixLength(string s)
		{
			string lexicon = "file:///";
			// はじめに "file:///" をマッチさせる
			for(int i=8; i>=5; i--)
			{
				if(s.Length>=i  &&  s.Substring(0, i).ToLower() == lexicon.Substring(0, i))
					return i;
			}

			return 0;
		}

		/// <summary>
		/// Returns "" when the caret is at the start of the body or just after a newline, and "\n"
		/// otherwise.
		/// </summary>
		private string Separator()
		{
			int i	= m_txText.SelectionStart;
			if(m_txText.TextLength == 0  ||  i <= 0  ||  m_txText.Text.Substring(i-1,1) == "\n")
				return "";
			else
				return "\n";
		}

		#endregion

		#region プルダウンツール開閉メニューのイベントハンドラ

		private void contextMenuShrink_Popup(object sender, System.EventArgs e)
		{
			menuItemCloseForward.Checked	= m_ar.m_bCloseForwardOption;
		}

		private void menuItemCloseForward_Click(object sender, System.EventArgs e)
		{
			// Flips the close-forward option used by m_btOpen_MouseDownChangeOpenCloseSub and
			// Shift+Down.
			menuItemCloseForward.Checked	= !menuItemCloseForward.Checked;
			m_ar.m_bCloseForwardOption		= menuItemCloseForward.Checked;
		}

		#endregion

		#region ヘルプメニューのイベントハンドラ

		private void menuItemHelpDocument_Click(object sender, System.EventArgs e)
		{
			// Opens the help notebook as the current document.
			toolBarHelp_ClickSub();
			this.Invalidate();
		}

		private void menuItemHelpVersion_Click(object sender, System.EventArgs e)
		{
			// The version dialog is filled from the product constants each time before it is
			// shown.
			m_ar.m_EnbVersion.labelProductName.Text		= m_productName;
			m_ar.m_EnbVersion.labelVersion.Text			= m_productVersion;
			m_ar.m_EnbVersion.labelCopyRight.Text		= m_productCopyright;
			m_ar.m_EnbVersion.ShowDialog();
		}
		private void openFileDialogLink_HelpRequest(object sender, System.EventArgs e)
		{
			MessageBox.Show
				("フォルダまたはファイルのＵＲＬを本文に貼り付けることができます。" + "\n" +
				"\n" +
				"１）フォルダのＵＲＬを貼り付けるにはファイル名はそのままにしておき、リンク先のフォルダ名を" +
				"「ファイルの場所」に入れて「開く」ボタンを押します。\n" +
				"\n" +
				"２）ファイルのＵＲＬを貼り付けるにはリンク先のファイル名を「ファイル名」に入れて" +
				"「開く」ボタンを押します。" + "\n",
				"ハイパーリンクを貼り付け");
		}

		#endregion

		private void Form1_Activated(object sender, System.EventArgs e)
		{
			// Reactivation repaints, so the focus and layout return to the state kept in m_ar.
			this.Invalidate();
		}

		#region スクロールバーのイベントハンドラ

		private void splitter1_Move(object sender, System.EventArgs e)
		{
			// A splitter move changes panel widths, so the next paint redraws the layout.
			this.Invalidate();
		}

		private void vScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// Scrolling only changes the scroll bar's value; the repaint reads it and moves the
			// rows.
			this.Invalidate();
		}

		#endregion

		#region RichTextBoxサブルーチン

		/*
		 * Text composition undo in RichTextBox
		 */
		private void RichTextBoxUndo(RichTextBox rtb)
		{
			rtb.Undo();
		}

		private void RichTextBoxRedo(RichTextBox rtb)
		{
			// Text pullback redo in RichTextBox
			rtb.Redo();
		}

		private void RichTextBoxCut(RichTextBox rtb)
		{
			// The selection is captured before Cut, then put on the clipboard as plain text in
			// place of what Cut placed there.
			string tempString	= rtb.SelectedText;
			rtb.Cut();
			Clipboard.SetDataObject(tempString, true);
		}

		private void RichTextBoxCopy(RichTextBox rtb)
		{
			// Copies only plain text, so rich formatting is never carried between the boxes.
			Clipboard.SetDataObject(rtb.SelectedText, true);
		}

		private void RichTextBoxPaste(RichTextBox rtb)
		{
			// Text containing the delimiter character is refused with a message.
			if(IsValidClipboardData(true) == false)
				return;
			rtb.Paste();

			// 定義フォントではキャレットが移動しないので
			if( ! rtb.Equals(m_txText))
			{
				// After a paste into the heading box, the caret goes to the start and the box
				// scrolls back to it.
				rtb.Select(0, 0);
				rtb.ScrollToCaret();
			}
		}

		private void RichTextBoxSelectAll(RichTextBox rtb)
		{
			rtb.SelectAll();
		}

		private void PasteText(string sText)
		{
			// Inserts text through the clipboard, so the clipboard afterwards holds this text
			// instead of what it held before.
			Clipboard.SetDataObject(sText);
			if(IsValidClipboardData(true) == false)
				return;

			// m_bFocusTxText, not Focused: under Mono a toolbar click takes the focus.
			if(m_ar.m_bFocusTxText)
				// 本文
				m_txText.Paste();
			else if(m_ar.m_txIndex>=0  &&  m_ar.m_txIndex<=m_ar.m_txLineUb)
				// 目次テキスト
				m_txLine.Paste();
		}

		private bool IsValidClipboardData(bool bMsg)
		{
			string CAPTION	= "貼り付け";

			// 区切り文字をチェック
			IDataObject iData	= Clipboard.GetDataObject() ?? new DataObject();	// Mono returns null for an empty clipboard
			// Returns true only for Unicode text on the clipboard without the delimiter character.
			// With bMsg set, the refusal is explained to the user.
			if(iData.GetDataPresent(DataFormats.UnicodeText))	// Mono's Text turns non-ASCII into '?'
			{
				string s	= (string)iData.GetData(DataFormats.UnicodeText);
				// U+0080 is the character the message calls the notebook's delimiter; pasting it
				// into text could break the item structure, so it is refused.
				if(s.IndexOf('\x80') >= 0)
				{
					if(bMsg)
						MessageBox.Show("ｅ－ＮｏｔｅＢｏｏｋの区切文字を含むデータは「貼り付け」できません。", CAPTION);
					return false;
				}
			}
			else
				return false;

			return true;
		}
		#endregion

		#region ツールバーのサブルーチン
		/*
		 * 新規作成
		 */
		private void toolBarFileNew_ClickSub()
		{
			// Nothing changes when the user cancels the save prompt or the save fails.
			if( ! SaveIfModified())
				return;
			m_ar.ResetFileLock();
			m_ar.Initialize();
			// The new document starts with one blank line, cleared undo and an empty unmodified
			// snapshot, and the next paint resets the scroll to the top.
			m_ar.AppendBlankLines(1);
			m_ar.m_undo.Initialize();
			m_ar.m_unmodifiedENoteBookArray.RemoveAll();
			m_ar.m_bFocusTxText			= false;
			m_ar.m_bInitializeScrollBar = true;
		}

		/// <summary>
		/// Opens sFileName, or asks with the dialog when it is empty. The same name as the open
		/// file is refused. A file that cannot be read is removed from the MRU. Returns true after
		/// a successful read and also when the save prompt was cancelled.
		/// </summary>
		private bool toolBarFileOpen_ClickSub(string sFileName)
		{
			// 変更されていたら保存する
			if( ! SaveIfModified())
				return true;

			// ファイル名を問う
			string fileName;
			if(sFileName != "")
				fileName   = sFileName;
			else if(openFileDialog1.ShowDialog() == DialogResult.OK)
				fileName	= openFileDialog1.FileName;
			else 
				return false;

			// すでに開いているかどうか調べる
			if(fileName == m_ar.m_fileName)
			{
				MessageBox.Show(fileName + "はすでに読み込まれています。", "ファイルを開く");
				return false;
			}

			// ファイルを開けなかったなら m_fileMru から削除する
			if(m_ar.ReadFile(fileName))
				return true;

			m_ar.m_fileMru.RemoveItem(fileName);
			return false;
		}

		private void toolBarMru_ClickSub()
		{
			// With an empty MRU nothing happens.
			if(m_ar.m_fileMru.GetUpperBound() < 0)
				return;

			string fileName	= m_ar.m_fileMru.GetAt(0); 
			if(File.Exists(fileName))
				toolBarFileOpen_ClickSub(fileName);
			else
			{
				MessageBox.Show(fileName + "は存在しません。");
				m_ar.m_fileMru.RemoveItem(fileName);
			}
		}

		private void toolBarFileSave_ClickSub()
		{
			// Save requires a name; an unnamed document shows a message asking for Save As.
			SaveIfFileName();
		}

		private void toolBarFileName_ClickSub()
		{
			// Save As to the current name is refused, and the user is told to use Save.
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// 名前が同じならやり直した方が良い
				if(saveFileDialog1.FileName == m_ar.m_fileName)
					MessageBox.Show("名前が同じです。上書き保存を使用してください。", "名前を付けて保存");
				else
					// ファイル名が違ったら
					m_ar.NameFile(saveFileDialog1.FileName);
			}
		}

		/// <summary>
		/// Writes a copy of the current file next to it, named
		/// year-month-day-hour-minute-second-name.$nb, after the user confirms. Unnamed files and
		/// files that already have the backup extension are refused.
		/// </summary>
		private void toolBarBackup_ClickSub()
		{
			string CAPTION	= "バックアップ";
			DateTime  dt	= DateTime.Now;

			// ファイル名が設定されていないならすぐに帰る
			if(m_ar.m_fileName == "")
			{
				MessageBox.Show("ファイルに名前が付いていません。", CAPTION);
				return;
			}

			// 拡張子がバックアップ拡張子ならすぐに帰る
			if(m_ar.IsBackupExt(m_ar.m_fileName))
			{
				MessageBox.Show("バックアップファイルのバックアップはできません。", CAPTION);
				return;
			}

			// バックアップファイル名を作る
			string bFileName =	Path.GetDirectoryName(m_ar.m_fileName) + "\\" 
						+ dt.Year.ToString() 
						+ "-" + dt.Month.ToString() 
						+ "-" + dt.Day.ToString()
						+ "-" + dt.Hour.ToString()
						+ "-" + dt.Minute.ToString()
						+ "-" + dt.Second.ToString()
						+ "-" + Path.GetFileNameWithoutExtension(m_ar.m_fileName) +".$nb";

			// 警告し、キャンセルならすぐに帰る
			if (MessageBox.Show(bFileName+"というファイル名でバックアップを取ります。", CAPTION,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question)==DialogResult.Yes)
				m_ar.BackupFile(bFileName);
		}

		private void toolBarPrint_ClickSub()
		{
			// Prints the whole outline, or the selection, with its contents page.
			m_ar.ArToPrintArray(false);
			PrintSub(true);
		}

		/// <summary>
		/// Opens the find window beside this one. Selected text on the focused side becomes the
		/// default search string, and the find window gets references to this form, m_ar and the
		/// body box.
		/// </summary>
		private void toolBarFind_ClickSub()
		{
			// 選択されているならデフォルト文字列にしておく
			if( ! m_ar.m_bFocusTxText)
				SetComboBoxFind(m_txLine);
			else
				SetComboBoxFind(m_txText);

			m_ar.m_find.m_form1		= this;
			m_ar.m_find.m_ar		= m_ar;
			m_ar.m_find.m_txText	= m_txText;
			m_ar.m_find.Visible		= true;
			m_ar.m_find.Location	= this.Location;
			m_ar.m_find.FocusOnFindReplace();
		}

		private void SetComboBoxFind(RichTextBox rtb)
		{
			// 選択されていないならデフォルト文字はセットしない
			if(rtb.SelectionLength > 0)
				m_ar.m_find.SetComboBoxFind(rtb.SelectedText);
		}

		private void toolBarShrink_ClickSub()
		{
			// Opens every item if the outline is fully closed, and closes every item otherwise;
			// the scroll then restarts at the top.
			if(m_ar.IsMokuziShrinked())
				// 開く
				m_ar.OpenItemAll(true);
			else
				// 閉じる
				m_ar.OpenItemAll(false);

			m_ar.m_bInitializeScrollBar = true;
		}

		/// <summary>
		/// Hides the outline by setting its width to 0 and saving the old width, or brings it back
		/// at the saved width. The focus role moves to whichever side stays visible.
		/// </summary>
		private void toolBarSplit_ClickSub()
		{
			if(panel1.Width == 0)
			{
				panel1.Width		= m_ar.m_split;
				m_ar.m_bFocusTxText	= false;
			}
			else
			{
				m_ar.m_split	= panel1.Width;
				panel1.Width	= 0;
				m_ar.m_bFocusTxText	= true;
			}
		}

		private void toolBarCalendar_ClickSub(int nIndex)
		{
			int ub	= m_ar.m_calendar.GetUpperBound();
			// Out-of-range indexes and an empty list paste nothing.
			if(ub >= 0  &&  nIndex >= 0  &&  nIndex <= ub)
				PasteText(m_ar.m_calendar.GetAt(nIndex));
		}

		private void toolBarFont_ClickSub()
		{
			FontDialog fontDialog1		= new FontDialog();
			fontDialog1.AllowVectorFonts	= false;
			fontDialog1.AllowVerticalFonts	= false;
			// The same 16-point limit as the print font.
			fontDialog1.MaxSize			= 16;
			fontDialog1.Font			= m_ar.m_font;
			if(fontDialog1.ShowDialog() != DialogResult.OK)
				return;

			m_ar.m_font					= fontDialog1.Font;
			ApplyFontSub();
		}

		/// <summary>
		/// Applies m_ar.m_font to both boxes and every label. SetM_h then recomputes the row
		/// height, which changes how many rows fit on the next paint.
		/// </summary>
		private void ApplyFontSub()
		{
			m_txText.Font	= m_ar.m_font;
			m_txLine.Font	= m_ar.m_font;

			for(int i=0; i<=Ar.m_maxTxLineUb; i++)
				m_lbLine[i].Font	= m_ar.m_font;

			m_ar.SetM_h();
			this.Invalidate();
		}

		private void toolBarHelp_ClickSub()
		{
			// The help file is opened as an ordinary notebook, so the unsaved-changes prompt comes
			// first.
			toolBarFileOpen_ClickSub(Path.GetDirectoryName(Application.ExecutablePath) + "\\" + m_productHelpName);
		}

		private void toolBarExit_ClickSub()
		{
			try
			{
				// Exit disposes the form directly; the save prompt and the registry write run
				// inside Dispose.
				Dispose(true);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "toolBarExit_ClickSub");
			}
		}

		#endregion

		/*
		 * 印刷プレビュー他
		 */
		private void PrintSub(bool bContent)
		{
			try
			{
				// bContent chooses whether a contents page is printed. The last argument is true
				// when a selection is printed with the no-contents option on.
				EnbTextPrintDocument enbTextPrintDocument	= new EnbTextPrintDocument(m_ar.m_fileName, 
					m_ar.m_printArray, m_ar.m_printFont, bContent, m_ar.m_bPrintEnglishOption,
					m_ar.IsSelected() && m_ar.m_bNoPrintContentsOption);
				if(storedPageSettings != null)
					enbTextPrintDocument.DefaultPageSettings	= storedPageSettings;

				PrintDialog printDialog1						= new PrintDialog();
				printDialog1.AllowSomePages						= true;
				printDialog1.AllowPrintToFile					= false;
				printDialog1.Document							= enbTextPrintDocument;
				// Printing to file is turned off in this dialog; the print menu's own file output
				// writes text instead.
				if(printDialog1.ShowDialog() == DialogResult.OK)
				{
					// If more copies are asked for than the printer allows, the message is shown
					// and nothing is printed. Mono never reads the limit and leaves it at 0.
					if(printDialog1.PrinterSettings.MaximumCopies > 0
						&& printDialog1.PrinterSettings.Copies > printDialog1.PrinterSettings.MaximumCopies)
					{
						MessageBox.Show("このプリンタでは、指定された部数を印刷できません。" +
							"\r\n部数は最大" + printDialog1.PrinterSettings.MaximumCopies.ToString() +
							"部に設定されます。", "印刷");
						return;
					}
					enbTextPrintDocument.Print();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("印刷でエラーが発生しました。" + ex.Message);
			}
		}

		private void PrintPreviewSub(bool bContent)
		{
			try
			{
				EnbTextPrintDocument enbTextPrintDocument	= new EnbTextPrintDocument(m_ar.m_fileName, 
					m_ar.m_printArray, m_ar.m_printFont, bContent, m_ar.m_bPrintEnglishOption,
					m_ar.IsSelected() && m_ar.m_bNoPrintContentsOption);
				if(storedPageSettings != null)
					enbTextPrintDocument.DefaultPageSettings	= storedPageSettings;

				PrintPreviewDialog printPreviewDialog			= new PrintPreviewDialog();				// ライブラリ要素
				printPreviewDialog.Document						= enbTextPrintDocument;					// 出力ルーチン
				// The preview opens maximized and modal over this window.
				printPreviewDialog.WindowState					= FormWindowState.Maximized;
				printPreviewDialog.ShowDialog(this);
			}
			catch(Exception ex)
			{
				MessageBox.Show("印刷プレビューでエラーが発生しました。" + ex.Message);
			}
		}

		/*
		 * 変更されていたら保存する
		 */
		private bool SaveIfModified()
		{
			// 変更されているかどうか調べて、されていたら確認を求める
			if(m_ar.IsArrayModified(m_ar.m_unmodifiedENoteBookArray))
			{
				// Asks only when m_ar differs from the unmodified snapshot. Returns false for
				// Cancel or a failed save; for No, or when nothing changed, returns true without
				// saving.
				string s			= m_ar.m_fileName;
				if(s == "")
					s				= "無名";
				string mess			= "ファイル " + s + " の内容は変更されています。変更を保存しますか？";

				// フォームを直接指定していおかないとタスクボタンを押されたとき Form1 が MessageBox の下に動いてしまう。
				DialogResult dr		= MessageBox.Show(this, mess, m_productName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

				// Yes saves to the current name; an unnamed file counts as failed, so the calling
				// action stops.
				if(dr == DialogResult.Yes)
					return SaveIfFileName();
				else if(dr == DialogResult.No)
					return true;
				else
					return false;
			}
			else
				return true;
		}

		/*
		 * FileNameがなければ保存しない
		 */
		private bool SaveIfFileName()
		{
			// ファイルに名前が付いていないなら、「名前を付けて保存」しなおす
			if(m_ar.m_fileName == "")
			{
				// Returns false without saving when there is no file name, so callers do not go on
				// as if the save had succeeded.
				MessageBox.Show("ファイルに名前が付いていません。「名前を付けて保存」を使用してください。");
				return false;
			}
			else
				return m_ar.SaveFile(m_ar.m_fileName);
		}

		#region For any window

		/// <summary>
		/// Runs before the focused control sees the key, because KeyPreview is on. The body's keys
		/// go to txTextKeyDown. While the calendar is visible, keys are left to it. Otherwise the
		/// outline's navigation and edit keys are handled here and the rest go to
		/// CommonTextKeyDown.
		/// </summary>
		private void Form1_KeyDown(object sender, KeyEventArgs e)
		{
			// 本文テキストボックスにフォーカスがあるとき
			if(m_txText.Focused)
				txTextKeyDown(e);

			// 月カレンダーが見えているとき
			else if(monthCalendar1.Visible == true)
				return;

			// 目次テキストボックスにフォーカスがあるとき
			else
			{
				if(e.KeyCode==Keys.Up  ||  e.KeyCode==Keys.Down  ||  e.KeyCode==Keys.Return
					||  e.KeyCode==Keys.Home  ||  e.KeyCode==Keys.End  ||  e.KeyCode==Keys.Prior
					||  e.KeyCode==Keys.Next)
				{
					e.SuppressKeyPress = true;	// also keeps Mono from typing the Return into the heading

					// 画面再表示で処理が間に合わないで処理が残存するのを防ぐ
					if(IsPaintDelay())
						return;
				}

				// ここからが本論
				if(m_ar.m_bInPaint  ||  m_ar.m_txIndex < 0  ||  m_ar.m_txIndex > m_ar.m_txLineUb || m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex < 0)
				{
					// The cursor must be on a valid row; this guards the array accesses in the
					// handlers below.
					MessageBox.Show("Error: invalid state", "Form1_KeyDown");
					return;
				}

				if(e.KeyCode == Keys.Up)
					TxLineKeysUp();
				else if(e.KeyCode == Keys.Down)
					TxLineKeysDown();
				else if(e.KeyCode == Keys.Return)
					TxLineKeysReturn();
				else if(e.KeyCode == Keys.Home)
				{
					// Home scrolls to the top and sets m_scrollbarValue to minus the cursor row,
					// so the paint gives row += -row - 0 = 0.
					if(vScrollBar1.Value!=0  ||  m_ar.m_txIndex>0)
					{
						vScrollBar1.Value		= 0;
						m_ar.m_scrollbarValue	= -m_ar.m_txIndex;
						this.Invalidate();
					}
				}
				else if(e.KeyCode == Keys.End)
				{
					// End puts the last item on row j. With Maximum 61, 17 rows and ExtraLines 11:
					// ScrollMax is 46, ActiveLines is 50, and j = 4. Setting m_scrollbarValue to
					// 46 - (row - 4) makes the paint land on row 4.
					int i  	= ScrollMax();
					int j	= ActiveLines() - i;
					if(vScrollBar1.Value!=i  ||  m_ar.m_txIndex!=j)
					{
						vScrollBar1.Value		= i;
						m_ar.m_scrollbarValue	= i - (m_ar.m_txIndex - j);
						this.Invalidate();
					}
				}
				else if(e.KeyCode == Keys.Prior)
				{
					// At the very top, Page Up moves the cursor to row 0 instead; otherwise it
					// scrolls one page, stopping at 0.
					if(vScrollBar1.Value==0 		&&  m_ar.m_scrollbarValue==0)
					{
						if(m_ar.m_txIndex > 0)
							ChangeTxIndex(0);
						else
							return;
					}
					else if(vScrollBar1.Value >= vScrollBar1.LargeChange)
					{
						vScrollBar1.Value		-= vScrollBar1.LargeChange;
						m_ar.m_scrollbarValue	= vScrollBar1.Value;
					}
					else
					{
						vScrollBar1.Value		= 0;
						m_ar.m_scrollbarValue	= vScrollBar1.Value;
					}
					this.Invalidate();
				}
				else if(e.KeyCode == Keys.Next)
				{
					int i  	= ScrollMax();
					int j	= ActiveLines();

					// At the bottom, Page Down moves the cursor to the last item's row; otherwise
					// it scrolls one page, capped at ScrollMax.
					if(vScrollBar1.Value==i  &&  m_ar.m_scrollbarValue==i)
					{
						if(m_ar.m_txIndex != j-i)
							ChangeTxIndex(j-vScrollBar1.Value);
						else
							return;
					}
					else if(vScrollBar1.Value + vScrollBar1.LargeChange < ScrollMax())
					{
						vScrollBar1.Value		+= vScrollBar1.LargeChange;
						m_ar.m_scrollbarValue	= vScrollBar1.Value;
					}
					else
					{
						vScrollBar1.Value		= ScrollMax();
						m_ar.m_scrollbarValue	= vScrollBar1.Value;
					}
					this.Invalidate();
				}
				// shift+Control+Zは上の送りなので項目側ではアンドゥさせない
				else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.Z)
				{
					menuItemTxLineUndo_Click(null, null);
					e.Handled = true;
				}
				else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.Y)
				{
					menuItemTxLineRedo_Click(null, null);
					e.Handled = true;
				}
				else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.X)
				{
					menuItemTxLineCut_Click(null, null);
					e.Handled = true;
				}
				else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.C)
				{
					menuItemTxLineCopy_Click(null, null);
					e.Handled = true;
				}
				else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.V)
				{
					menuItemTxLinePaste_Click(null, null);
					e.Handled = true;
				}
				else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.A)
					e.Handled = true;

				else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.D)
				{
					menuItemTxLineDateTime_Click(null, null);
					e.Handled = true;
				}
				else
					CommonTextKeyDown(e);
			}
		}

		/// <summary>
		/// Body-box key handling: F8 is blocked here, Shift+F10 opens the context menu at the
		/// caret, and Ctrl shortcuts run the matching menu commands. Other keys go to
		/// CommonTextKeyDown.
		/// </summary>
		private void txTextKeyDown(KeyEventArgs e)
		{
			// よく開かれている F8 を無効にする
			if(e.KeyCode == Keys.F8)
				e.Handled = true;

			else if(e.KeyCode == Keys.F10  &&  Control.ModifierKeys == Keys.Shift)
			{
				// https://social.msdn.microsoft.com/Forums/vstudio/en-US/c75af5b7-e84c-4b2c-80b5-fe0af77c0c55/how-do-i-pop-up-a-context-menu-on-a-control-using-the-keyboard?forum=csharpgeneral
				Point point	= panel2.Location;
				Point charPoint	= m_txText.GetPositionFromCharIndex(m_txText.SelectionStart);

				// The menu appears just below the caret: panel2's position plus the box offset
				// plus the caret point, moved down by one row height.
				point.Offset(m_txText.Left + charPoint.X + 3, m_txText.Top + charPoint.Y + m_ar.m_h);
				contextMenuTxText.Show(this, point);

				e.Handled = true;
			}

			else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.Z)
			{
				menuItemTxTextUndo_Click(null, null);
				e.Handled = true;
			}
			else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.Y)
			{
				menuItemTxTextRedo_Click(null, null);
				e.Handled = true;
			}
			else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.X)
			{
				menuItemTxTextCut_Click(null, null);
				e.Handled = true;
			}
			else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.C)
			{
				menuItemTxTextCopy_Click(null, null);
				e.Handled = true;
			}
			else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.V)
			{
				menuItemTxTextPaste_Click(null, null);
				e.Handled = true;
			}
			else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.A)
			{
				menuItemTxTextSelectAll_Click(null, null);
				e.Handled = true;
			}
			else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.P)
			{
				menuItemTxTextPrint_Click(null, null);
				e.Handled = true;
			}

			else if(Control.ModifierKeys == Keys.Control  &&  e.KeyCode == Keys.W)
			{
				menuItemTxTextPrintPreview_Click(null, null);
				e.Handled = true;
			}
			else
				CommonTextKeyDown(e);
		}

		/*
		 * keydown
		 */
		private void CommonTextKeyDown(KeyEventArgs e)
		{
			// リボン等のため乗っ取らない
			if(Control.ModifierKeys == Keys.Alt)
			{
				// With Alt held, every key except F4 is marked handled, so Alt+F4 still closes the
				// window.
				if(e.KeyCode != Keys.F4)
					e.Handled = true;
				return;
			}

			// Control + MenuShortcut が押されたとき処理しない
			if(e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F24)
				e.Handled = true;

			// Shift alone has no shortcuts here; Shift+Up and Shift+Down are handled in the
			// outline handlers.
			if(Control.ModifierKeys == Keys.Shift)
				return;


			// コントロールキー
			if(Control.ModifierKeys == Keys.Control)
			{
				// Not only Handled: Ctrl+M is a Return, which Mono would type into the heading. Mono
				// keeps the suppression from the Ctrl key's own KeyDown, so it holds under a message box.
				e.SuppressKeyPress = true;

				// Ctrl+B, M, N, O and S run the toolbar commands; any other Ctrl key is consumed
				// without action.
				if(e.KeyCode == Keys.B)
					toolBarBackup_ClickSub();
				else if(e.KeyCode == Keys.M)
					toolBarMru_ClickSub();
				else if(e.KeyCode == Keys.N)
					toolBarFileNew_ClickSub();
				else if(e.KeyCode == Keys.O)
					toolBarFileOpen_ClickSub("");
				else if(e.KeyCode == Keys.S)
					toolBarFileSave_ClickSub();
				else
					return;

				this.Invalidate();
			}
			else
			{
				// ヘルプ
				if(e.KeyCode == Keys.F1)
					toolBarHelp_ClickSub();

				// 検索
				else if(e.KeyCode == Keys.F2)
				{
					// F2 and F3 search the outline and the body when the find window is open, and
					// open the find window otherwise.
					if(m_ar.m_find.Visible)
						m_ar.m_find.buttonFindTreeSub();
					else
					{
						toolBarFind_ClickSub();
						return;
					}
				}
				// 検索
				else if(e.KeyCode == Keys.F3)
				{
					if(m_ar.m_find.Visible)
						m_ar.m_find.buttonFindTextSub();
					else
					{
						toolBarFind_ClickSub();
						return;
					}
				}
				// 置換
				else if(e.KeyCode == Keys.F4)
				{
					if(m_ar.m_find.Visible)
						m_ar.m_find.buttonReplaceTextSub();
				}
				// 検索リセット
				else if(e.KeyCode == Keys.F5)
				{
					if(m_ar.m_find.Visible)
						m_ar.m_find.buttonResetSub();
				}
				// 検索閉じる
				else if(e.KeyCode == Keys.F6)
				{
					if(m_ar.m_find.Visible)
						m_ar.m_find.buttonCloseSub();
				}
				else if(e.KeyCode == Keys.F7)
				{
					// F7 pastes the current time, the same as the calendar toolbar button.
					m_ar.m_calendar.AddNow();
					toolBarCalendar_ClickSub(0);
				}
				else if(e.KeyCode == Keys.F8)
					toolBarShrink_ClickSub();
				else if(e.KeyCode == Keys.F9)
					toolBarSplit_ClickSub();
				else if(e.KeyCode == Keys.F10)
				{
					// Toggle（目次が閉じているときは本文にする）
					if(m_ar.m_bFocusTxText  &&  panel1.Width != 0)
						m_ar.m_bFocusTxText = false;
					else
						m_ar.m_bFocusTxText = true;
				}
				else
					return;

				this.Invalidate();
			}
		}

		/// <summary>
		/// Moves the cursor up, or scrolls when it is on row 0. With Shift, the item above is first
		/// closed if it begins a group. Ctrl scrolls without moving off the item.
		/// </summary>
		private void TxLineKeysUp()
		{
			// shift + up で上の項目を開く
			if(Control.ModifierKeys == Keys.Shift)
			{
				int arIndex				= m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex;

				// arIndex-1 が n-Family-Prefix ならば、閉じる
				if(arIndex > 0  &&  m_ar.IsBeginPrefix(arIndex-1))	// 本説明書も Document-end-mark でマーキング処理している。ltext メモ帳の本文書をマウスで開いたときのチグハグを解消するため、これにすべきだ
					m_ar.SetFlag(arIndex-1, Ar.m_openFlagIndex, Ar.m_openFlagClose);
			}

			// スクロールバー位置
			if(Control.ModifierKeys == Keys.Control)
			{
				// Only the scroll bar changes, so the paint adds one to the cursor row and the
				// cursor stays on its item while the view moves.
				if(vScrollBar1.Value > 0)
					vScrollBar1.Value--;
				else
					return;
			}

			// 項目側
			else if(m_ar.m_txIndex == 0)
			{
				if(vScrollBar1.Value > 0)
				{
					vScrollBar1.Value--;
					// Scrolling and m_scrollbarValue move together, so the cursor stays on row 0
					// and lands on the previous item.
					m_ar.m_scrollbarValue	= vScrollBar1.Value;
				}
				else
					return;
			}
			else if(m_ar.m_txIndex > 0)
				ChangeTxIndex(m_ar.m_txIndex-1);

			else
				return;

			this.Invalidate();
		}

		/// <summary>
		/// Moves the cursor down, or scrolls when it is on the last row. With Shift, the item is
		/// opened when the next line begins its group, closing later items if the close-forward
		/// option is on. Ctrl scrolls without moving off the item.
		/// </summary>
		private void TxLineKeysDown()
		{
			// shift + down で下の項目を開く
			if(Control.ModifierKeys == Keys.Shift)
			{
				int arIndex			= m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex;
				if(arIndex >= 0  &&  arIndex < m_ar.GetUpperBound())
					if(m_ar.IsBeginPrefix(arIndex+1))
					{
						if( ! m_ar.IsFlag(arIndex, Ar.m_openFlagIndex, Ar.m_openFlagOpen))
						{
							m_ar.SetFlag(arIndex, Ar.m_openFlagIndex, Ar.m_openFlagOpen);

							if(m_ar.m_bCloseForwardOption)
								m_ar.CloseForward(arIndex);

							this.Invalidate();
						}
					}
			}

			// スクロールバー位置
			if(Control.ModifierKeys == Keys.Control)
			{
				// Mirror of Ctrl+Up: the cursor row shifts up by one and stays on the same item.
				if(vScrollBar1.Value < ScrollMax())
					vScrollBar1.Value++;
				else
					return;
			}

			// 項目側
			else if(m_ar.m_txIndex == m_ar.m_txLineUb)
			{
				if(vScrollBar1.Value < ScrollMax())
				{
					vScrollBar1.Value++;
					m_ar.m_scrollbarValue	= vScrollBar1.Value;
				}
				else
					return;
			}
			else if(m_ar.m_txIndex < m_ar.m_txLineUb)
				ChangeTxIndex(m_ar.m_txIndex+1);

			else
				return;

			this.Invalidate();
		}

		/// <summary>
		/// Return adds an item as AddItem decides. Shift+Return opens the item and inserts a first
		/// child. Ctrl+Return inserts a sibling after the parent group. In every case that inserts,
		/// the cursor moves down onto the new line.
		/// </summary>
		private void TxLineKeysReturn()
		{
			int arIndex		= m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex;
			if(arIndex >= 0  &&  arIndex < m_ar.GetUpperBound())
			{
				// Control + return で終わりのの EndDelimiter ラベルの次の行に空白の項目を挿入する
				if(Control.ModifierKeys == Keys.Control)
				{
					int parentIndex		= m_ar.ParentEndDelimiterIndex(arIndex);
					int myIndex			= m_ar.MyEndDelimiterIndex(arIndex);
					// Ctrl+Return acts only on the last child, where the item's own end delimiter
					// lies right before its parent's; the new line goes after the parent's end.
					if(parentIndex > 0  &&  parentIndex == myIndex+1)
					{
						m_ar.InsertBlankLine( parentIndex + 1 );
					}
					else
						return;		//何もしない
				}
				// shift return で １位（見出し）開始ラベルを設定して次の行に空白の項目を挿入する
				else if(Control.ModifierKeys == Keys.Shift)
				{
					// arIndexが表す項目に位開始のマークをセットする
					m_ar.SetFlag(arIndex, Ar.m_openFlagIndex, Ar.m_openFlagOpen);

					// arIndex + 1 の前に、空白の項目を挿入する
					m_ar.InsertBlankLine(arIndex + 1);
				}

				// Return で次に空白の項目を挿入する
				else
					AddItem(arIndex);

				// インデックスを進める
				Increment(m_ar.m_txIndex);
			}
			this.Invalidate();
		}

		/// <summary>
		/// Highest scroll value used for the bottom: Maximum - m_txLineUb + 1, never below 0. With
		/// Maximum 61 and rows 0 to 16, it is 46.
		/// </summary>
		private int ScrollMax()
		{
			int val = vScrollBar1.Maximum - m_ar.m_txLineUb + 1;
			if(val < 0)
				val = 0;

			return val;
		}

		private int ActiveLines()
		{
			// Number of real lines, recovered by taking ExtraLines back out of the scroll maximum
			// that Form1_Paint set.
			return vScrollBar1.Maximum - ExtraLines();
		}

		/// <summary>
		/// Two thirds of the visible row count, rounded down: 17 rows give 11.
		/// </summary>
		private int ExtraLines()
		{
			// Form1.m_txLineUb には +1 が含まれているから取る
			return (m_ar.m_txLineUb + 1) * 2/3;
		}

		private void TxTextScrollToTop()
		{
			// scroll to top
			m_txText.Focus();
			// The body box is focused and its caret is put at the start, which scrolls it to the
			// top.
			m_txText.SelectionStart		= 0;
			m_txText.SelectionLength	= 0;
		}

		/// <summary>
		/// Returns true, and so drops the key or wheel event, while painting or within m_keyDelay
		/// of the last paint. This keeps held keys from piling up faster than the screen redraws.
		/// </summary>
		private bool IsPaintDelay()
		{
			// 描画中
			if(m_ar.m_bInPaint)
			{
				MessageBox.Show("Error: in paint",	"IsPaintDelay");
				return true;
			}
			// 描画時刻後の経過時間
			else
			{
				System.TimeSpan t = System.DateTime.Now - m_ar.m_lastKeyDown;

				if(t < m_ar.m_keyDelay)
					return true;
			}
			return false;
		}
		#endregion

		#region For text window

		private void m_txText_TextChanged(object sender, System.EventArgs e)
		{
			// Unreachable in normal use, because Form1_Paint detaches this handler for its whole
			// pass.
			if(m_ar.m_bInPaint)
			{
				MessageBox.Show("Error: in paint",	"m_txText_TextChanged");
				return;
			}

			// マルチバイト文字を途中入力したとき描き直すために必要な処理
			if(m_txLine.Text != m_txText.Text)
				m_txLine.Text = m_txText.Text;
		}
		
		#endregion

		#region For line window

		private void m_txLine_TextChanged(object sender, System.EventArgs e)
		{
			// テキストボックスのイベントは Control.ModifierKeys よりも先に起きたりするのでスタックしない
			if(m_ar.m_bInPaint)
			{
				MessageBox.Show("Error: in paint",	"m_txLine_TextChanged");
				return;
			}

			// Copies the heading text into the body and then into the cursor item, when the cursor
			// row maps to a valid item.
			if(m_ar.m_txIndex>=0 && m_ar.m_txIndex<=m_ar.m_txLineUb && m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex>=0)
			{
				// 項目から本文へ複写する
				if(m_txText.Text != m_txLine.Text)
					m_txText.Text	= m_txLine.Text;

				TxToAr(m_ar.m_lineInfo[m_ar.m_txIndex].m_arIndex);
			}
			else
				MessageBox.Show("Error: invalid index",	"m_txLine_TextChanged");
		}


		/// <summary>
		/// Rewrites item nArIndex as its fixed-length prefix followed by the heading box's text,
		/// keeping its flags. Every such edit also clears the outline undo buffer.
		/// </summary>
		private void TxToAr(int nArIndex)
		{
			// ラベルに続けて目次を書き換える
			string s	= m_ar.GetAt(nArIndex);	// 注意：'\n'が含まれている
			if(s.Length >= Ar.m_prefixLength)
			{
				s	= s.Substring(0, Ar.m_prefixLength);
				s	+= m_txLine.Text;
				m_ar.SetAtGrow(nArIndex, s);
				m_ar.m_arTextSave	= m_txLine.Text;		//[test]重要：これがないと次にフォーカスが本文になっていても本文には何も反映されない。
			}
			else
				MessageBox.Show("Error: s.Length < Ar.m_prefixLength", "TxToAr");

			// アンドゥバッファをクリア
			m_ar.m_undo.Initialize();
		}
		#endregion

		/// <summary>
		/// Moves the cursor to screen row i through the paint's adjustment. With the cursor on row
		/// 2, i = 5 and a scroll value of 10, m_scrollbarValue becomes 13; the paint then adds 13 -
		/// 10 to row 2 and lands on 5.
		/// </summary>
		private void ChangeTxIndex(int i)
		{
			if(m_ar.m_lineInfo[i].m_arIndex < 0)
				MessageBox.Show("Error: m_ar.m_arIndex[i] < 0",	"ChangeTxIndex");
			else
				m_ar.m_scrollbarValue	= i - m_ar.m_txIndex + vScrollBar1.Value;
		}
    }
}
