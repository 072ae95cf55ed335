/*
 * Builds the main product page in code: a product list, a right-hand column of action buttons and
 * a bottom row of commands. Every button only raises one of the view's events, and the subscribers
 * do the work. InitializeView fills the list from the product listing manager through the Listed
 * filter. The two toggle methods each flip a filter flag and rebuild the list at once. Each row
 * holds its Product, so the columns' ItemComparer instances sort on the Product's Name and Version
 * members.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Managers;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.UI
{
	/// <summary>
	/// The main window's page: the installed products of the current product listing (each with an
	/// Uninstall button) and the buttons that start the wizards. Ctrl+Shift+P (MainForm) also lists
	/// the partial installs (products of which only some packages are installed), Ctrl+Shift+O the
	/// products not installed (optional installs). On an unsupported OS only package creation is
	/// offered.
	/// </summary>
	public class InstalledProductsView : UserControl
	{
		private readonly Label _title;
		private readonly Controls.ListView _productsListView;
		private readonly FlowLayoutPanel _actions;
		private readonly FlowLayoutPanel _commands;
		private readonly List<Button> _installButtons = new List<Button>();
		private bool _isSupportedOS = true;
		private bool _showPartialInstalls;
		private bool _showOptionalInstalls;

		public InstalledProductsView()
		{
			_title = new Label { Dock = DockStyle.Top, Height = 24, Text = UIStrings.Installed, Font = new Font(Font, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
			_productsListView = new Controls.ListView { Dock = DockStyle.Fill, Name = "productsListView", SelectedItemColor = SimSkin.Current.SelectedProductColor };
			_productsListView.ListColumns.Add(new ListColumn(UIStrings.Name, UIStrings.Name, new ListColumnStyle(SizeType.Percent, 100), new ItemComparer("Name")));
			// Version sorts as version numbers when both values parse, so 10.0 follows 9.1.
			_productsListView.ListColumns.Add(new ListColumn(UIStrings.Version, UIStrings.Version, new ListColumnStyle(SizeType.Absolute, 100), new ItemComparer("Version", SpecialItemCompareType.StringVersion)));
			_productsListView.CurrentSortBy = UIStrings.Name;
			_productsListView.CurrentSortOrder = SortOrder.Ascending;

			_actions = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 200, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(6) };
			_commands = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };

			// The last argument marks the buttons that IsSupportedOS disables; only package
			// creation is left out. Each lambda reads its event field when clicked, so handlers
			// attached after construction still run.
			AddAction(UIStrings.Install_New_Products, (s, e) => Raise(InstallNewProductsClick), true);
			AddAction(UIStrings.Product_Updates, (s, e) => Raise(InstallUpdatesClick), true);
			AddAction(UIStrings.Select_HotFix_Products, (s, e) => Raise(InstallHotFixesClick), true);
			AddAction(UIStrings.Optional_Installs, (s, e) => Raise(InstallOptionalComponentsClick), true);
			AddAction(UIStrings.Licensing_Apply_Licenses, (s, e) => Raise(AddUpdateLicensesClick), true);
			AddAction(UIStrings.ReconfigureNS, (s, e) => Raise(ManageProductsClick), true);
			AddAction(UIStrings.KMSKeyBackupRestore, (s, e) => Raise(KMSKeyBackupClick), true);
			AddAction(UIStrings.Products_To_Package, (s, e) => Raise(CreatePackageClick), false);

			// This row flows right to left, so Close sits rightmost, then Settings, then Refresh.
			AddCommand(UIStrings.Close, (s, e) => Raise(CloseButtonClick));
			AddCommand(UIStrings.Settings, (s, e) => Raise(SettingsButtonClick));
			AddCommand(UIStrings.Refresh_View, (s, e) => Raise(RefreshButtonClick));

			// Docking runs from the last added control back to the first. The command row takes
			// the bottom edge across the full width and the action column the right edge above it.
			// The title takes the top of what is left, and the list fills the remainder.
			Controls.Add(_productsListView);
			Controls.Add(_title);
			Controls.Add(_actions);
			Controls.Add(_commands);
		}

		#region Events
		public event EventHandler InstallNewProductsClick;
		public event EventHandler AddUpdateLicensesClick;
		public event EventHandler KMSKeyBackupClick;
		public event EventHandler ManageProductsClick;
		public event EventHandler CreatePackageClick;
		public event EventHandler InstallUpdatesClick;
		public event EventHandler InstallHotFixesClick;
		public event EventHandler InstallOptionalComponentsClick;
		public event EventHandler RefreshButtonClick;
		public event EventHandler CloseButtonClick;
		public event EventHandler SettingsButtonClick;
		public event EventHandler<UninstallEventArgs> UninstallButtonClick;
		#endregion

		/// <summary>
		/// False leaves only package creation (and refresh, settings, close) available.
		/// </summary>
		public bool IsSupportedOS
		{
			get { return _isSupportedOS; }
			set
			{
				_isSupportedOS = value;
				// Applies at once to the buttons created in the constructor; the flag itself is
				// only stored for the getter.
				foreach (Button button in _installButtons)
					button.Enabled = value;
			}
		}

		/// <summary>
		/// Lists the products again from the product listing manager.
		/// </summary>
		public void InitializeView()
		{
			ProductListingManager plm = SimApplicationContext.Current.ProductListingManager;
			List<Product> products = plm.GetProducts(false).Where(p => Listed(plm, p)).ToList();
			// Old rows are removed first, so a rebuild never duplicates products.
			_productsListView.ClearItems();
			_productsListView.ItemsAddRange(products.Select(p => (IListViewItem)CreateItem(p)).ToList());
			_productsListView.Refresh();
			// Logs the listed products by name and version; the list is empty when nothing
			// qualifies.
			LogActivity.ReportInfo(string.Format("Installed products view lists: {0}", string.Join(", ", products.Select(p => p.NameAndVersion))));
		}

		public void ToggleDisplayPartialInstalls()
		{
			// Each toggle takes effect straight away by rebuilding the list. Calling it again
			// restores the previous filter.
			_showPartialInstalls = !_showPartialInstalls;
			InitializeView();
		}

		public void ToggleDisplayOptionalInstalls()
		{
			_showOptionalInstalls = !_showOptionalInstalls;
			InitializeView();
		}

		/// <summary>
		/// Installed products always; the partial and optional ones while their toggles are on.
		/// </summary>
		private bool Listed(ProductListingManager plm, Product product)
		{
			if (product.Installed)
				return true;
			// A product counts as a partial install when at least one package component resolves
			// to an entity that the manager reports as Installed. Components whose entity is null
			// are skipped.
			if (_showPartialInstalls && product.ProductComponents.OfType<ProductComponentPackage>()
					.Any(c => c.GetEntity() != null && plm.PackageInstalled(c.GetEntity(), product) == InstallState.Installed))
				return true;
			// Optional installs are the available products whose install state is NotInstalled.
			return _showOptionalInstalls && product.Available && product.InstallState == InstallState.NotInstalled;
		}

		private ExpandableListViewItem CreateItem(Product product)
		{
			ExpandableListViewItem item = new ExpandableListViewItem();
			item.ResizeForNoImage = true;
			item.ResizeForNoCheckBox = true;
			item.ShowCheckBox = false;
			// Only two text columns show, 300 and 100 pixels wide; the third gets zero width and
			// empty text.
			item.ItemColumn1Width = 300;
			item.ItemColumn2Width = 100;
			item.ItemColumn3Width = 0;
			item.ItemColumn1Text = product.Name;
			item.ItemColumn2Text = product.Version;
			item.ItemColumn3Text = string.Empty;
			item.ItemDescriptionText = product.Description;
			item.ItemKey = product.ProductInstallGuid;
			item.Item = product;
			item.HideButtons = false;
			// Only installed products show Uninstall, and it is clickable only when the product
			// can also be removed. Partial and optional rows have no Uninstall button.
			item.Button1Visible = product.Installed;
			item.Button1Text = UIStrings.Uninstall;
			item.Button1Enabled = product.Installed && product.CanRemove;
			item.Button2Visible = false;
			item.Button3Visible = false;
			// The handler captures this row's product, so the raised event names the product that
			// was clicked.
			item.Button1Clicked += (s, e) =>
			{
				if (UninstallButtonClick != null)
					UninstallButtonClick(this, new UninstallEventArgs(product));
			};
			return item;
		}

		private void AddAction(string text, EventHandler click, bool needsSupportedOS)
		{
			Button button = new Button { Text = text, Width = 180, Height = 28, TextAlign = ContentAlignment.MiddleLeft };
			button.Click += click;
			_actions.Controls.Add(button);
			if (needsSupportedOS)
				_installButtons.Add(button);
		}

		private void AddCommand(string text, EventHandler click)
		{
			Button button = new Button { Text = text, AutoSize = true, MinimumSize = new Size(80, 26) };
			button.Click += click;
			_commands.Controls.Add(button);
		}

		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
