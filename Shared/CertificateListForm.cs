/*
 * Shows a dialog that fills a tree with certificate store locations and, under each location, the
 * stores that could be opened, then lists the certificates of the selected store and returns the
 * one the user confirms. BuildTree always adds CurrentUser and LocalMachine first. The two Options
 * menu toggles add or remove extra locations and extra store names in place. Each store node keeps
 * its opened CertificateStore in Tag, and each list row keeps its Certificate, so the handlers
 * read those objects instead of reopening stores. The caller reads SelectedCertificate after the
 * dialog closes; only the OK handler sets it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Dart.PowerTCP.Ftp;

public class CertificateListForm : System.Windows.Forms.Form
{
	private System.Windows.Forms.MainMenu mainMenu;
	private System.Windows.Forms.MenuItem menuOptions;
	private System.Windows.Forms.MenuItem menuOptionsAllNames;
	private System.Windows.Forms.MenuItem menuOptionsAllLocations;
	private System.Windows.Forms.ListView listView;
	private System.Windows.Forms.TreeView treeView;
	private System.Windows.Forms.ImageList imageList;
	private System.Windows.Forms.ListView lvwTreeView;
	private System.Windows.Forms.Label lblStatus;
	private System.Windows.Forms.Button cmdOK;
	private System.Windows.Forms.Button cmdCancel;
	private System.Windows.Forms.Panel panelListView;
	private System.Windows.Forms.MenuItem menuRefresh;
	private System.Windows.Forms.MenuItem menuSeparator1;
	private System.ComponentModel.IContainer components;

	/// <summary>
	/// Requested start state of the two menu toggles; BuildTree applies them by simulating clicks,
	/// and menuRefresh_Click copies the current check state back into them before it rebuilds.
	/// </summary>
	private bool allLocations = false;
	private bool allNames = false;
	/// <summary>
	/// Enum names matched against node Text in the Load handler to preselect a node; an empty
	/// string means no preference.
	/// </summary>
	private string startLocation="";
	private string startName="";
	public Dart.PowerTCP.Ftp.Certificate SelectedCertificate = null;

	public CertificateListForm()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	public CertificateListForm(bool allLocations, bool allNames)
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		this.allLocations = allLocations;
		this.allNames = allNames;
	}

	public CertificateListForm(bool allLocations, bool allNames, CertificateStoreLocation location, CertificateStoreName name)
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		this.allLocations = allLocations;
		this.allNames = allNames;
		// ToString gives the same text that AddLocation and AddStore put on the nodes, so the Load
		// handler can match nodes by Text.
		startLocation = location.ToString();
		startName = name.ToString();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if(components != null)
				components.Dispose();
		}
		base.Dispose( disposing );
	}

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CertificateListForm));
		this.listView = new System.Windows.Forms.ListView();
		this.imageList = new System.Windows.Forms.ImageList(this.components);
		this.treeView = new System.Windows.Forms.TreeView();
		this.mainMenu = new System.Windows.Forms.MainMenu();
		this.menuOptions = new System.Windows.Forms.MenuItem();
		this.menuOptionsAllLocations = new System.Windows.Forms.MenuItem();
		this.menuOptionsAllNames = new System.Windows.Forms.MenuItem();
		this.menuSeparator1 = new System.Windows.Forms.MenuItem();
		this.menuRefresh = new System.Windows.Forms.MenuItem();
		this.lvwTreeView = new System.Windows.Forms.ListView();
		this.lblStatus = new System.Windows.Forms.Label();
		this.cmdOK = new System.Windows.Forms.Button();
		this.cmdCancel = new System.Windows.Forms.Button();
		this.panelListView = new System.Windows.Forms.Panel();
		this.panelListView.SuspendLayout();
		this.SuspendLayout();
		// 
		// listView
		// 
		this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.listView.FullRowSelect = true;
		this.listView.LargeImageList = this.imageList;
		this.listView.MultiSelect = false;
		this.listView.Name = "listView";
		this.listView.Size = new System.Drawing.Size(536, 362);
		this.listView.SmallImageList = this.imageList;
		this.listView.TabIndex = 1;
		this.listView.View = System.Windows.Forms.View.Details;
		this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
		this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
		// 
		// imageList
		// 
		this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
		this.imageList.ImageSize = new System.Drawing.Size(16, 16);
		this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
		this.imageList.TransparentColor = System.Drawing.Color.Transparent;
		// 
		// treeView
		// 
		this.treeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left)));
		this.treeView.ImageList = this.imageList;
		this.treeView.Location = new System.Drawing.Point(0, 17);
		this.treeView.Name = "treeView";
		this.treeView.Size = new System.Drawing.Size(192, 345);
		this.treeView.TabIndex = 0;
		this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
		// 
		// mainMenu
		// 
		this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				 this.menuOptions});
		// 
		// menuOptions
		// 
		this.menuOptions.Index = 0;
		this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.menuOptionsAllLocations,
																					this.menuOptionsAllNames,
																					this.menuSeparator1,
																					this.menuRefresh});
		this.menuOptions.Text = "&Options";
		// 
		// menuOptionsAllLocations
		// 
		this.menuOptionsAllLocations.Index = 0;
		this.menuOptionsAllLocations.Text = "Show All Store &Locations";
		this.menuOptionsAllLocations.Click += new System.EventHandler(this.menuOptionsAllLocations_Click);
		// 
		// menuOptionsAllNames
		// 
		this.menuOptionsAllNames.Index = 1;
		this.menuOptionsAllNames.Text = "Show All Store &Names";
		this.menuOptionsAllNames.Click += new System.EventHandler(this.menuOptionsAllNames_Click);
		// 
		// menuSeparator1
		// 
		this.menuSeparator1.Index = 2;
		this.menuSeparator1.Text = "-";
		// 
		// menuRefresh
		// 
		this.menuRefresh.Index = 3;
		this.menuRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
		this.menuRefresh.Text = "&Refresh";
		this.menuRefresh.Click += new System.EventHandler(this.menuRefresh_Click);
		// 
		// lvwTreeView
		// 
		this.lvwTreeView.Name = "lvwTreeView";
		this.lvwTreeView.Size = new System.Drawing.Size(192, 24);
		this.lvwTreeView.TabIndex = 3;
		this.lvwTreeView.TabStop = false;
		this.lvwTreeView.View = System.Windows.Forms.View.Details;
		// 
		// lblStatus
		// 
		this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this.lblStatus.Location = new System.Drawing.Point(0, 364);
		this.lblStatus.Name = "lblStatus";
		this.lblStatus.Size = new System.Drawing.Size(440, 24);
		this.lblStatus.TabIndex = 4;
		this.lblStatus.Text = "Select certificate and press OK";
		this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// cmdOK
		// 
		this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.cmdOK.Enabled = false;
		this.cmdOK.Location = new System.Drawing.Point(252, 366);
		this.cmdOK.Name = "cmdOK";
		this.cmdOK.Size = new System.Drawing.Size(64, 20);
		this.cmdOK.TabIndex = 2;
		this.cmdOK.Text = "OK";
		this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
		// 
		// cmdCancel
		// 
		this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.cmdCancel.Location = new System.Drawing.Point(324, 366);
		this.cmdCancel.Name = "cmdCancel";
		this.cmdCancel.Size = new System.Drawing.Size(64, 20);
		this.cmdCancel.TabIndex = 3;
		this.cmdCancel.Text = "Cancel";
		// 
		// panelListView
		// 
		this.panelListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.panelListView.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.listView,
																					this.cmdCancel,
																					this.cmdOK});
		this.panelListView.Location = new System.Drawing.Point(192, 0);
		this.panelListView.Name = "panelListView";
		this.panelListView.Size = new System.Drawing.Size(392, 388);
		this.panelListView.TabIndex = 5;
		this.panelListView.Leave += new System.EventHandler(this.panelListView_Leave);
		// 
		// CertificateListForm
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.CancelButton = this.cmdCancel;
		this.ClientSize = new System.Drawing.Size(584, 388);
		this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this.panelListView,
																	  this.lblStatus,
																	  this.lvwTreeView,
																	  this.treeView});
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Menu = this.mainMenu;
		this.MinimumSize = new System.Drawing.Size(400, 300);
		this.Name = "CertificateListForm";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "PowerTCP Certificate List Form";
		this.Load += new System.EventHandler(this.CertificateListForm_Load);
		this.panelListView.ResumeLayout(false);
		this.ResumeLayout(false);

	}
	private void CertificateListForm_Load(object sender, System.EventArgs e)
	{
		// This list view shows only a column header, as a caption strip above the tree, which
		// starts 17 pixels down and is brought to the front over it.
		lvwTreeView.Columns.Add("Certificate Stores", lvwTreeView.Width-4, HorizontalAlignment.Left);
		treeView.BringToFront();
		lblStatus.BringToFront();

		listView.Columns.Add("Issued To", 150, HorizontalAlignment.Left);
		listView.Columns.Add("Issued By", 150, HorizontalAlignment.Left);
		listView.Columns.Add("Email Address", 150, HorizontalAlignment.Left);
		listView.Columns.Add("Expires", 75, HorizontalAlignment.Left);
		listView.Columns.Add("Friendly", 150, HorizontalAlignment.Left);
		listView.Columns.Add("Serial #", 150, HorizontalAlignment.Left);
		listView.Columns.Add("Usage", 200, HorizontalAlignment.Left);
		BuildTree();
		// Example: location "CurrentUser" and name "My" select the My child only if AddStore
		// created it, which needs a non-empty store or the all-names option. If no child matches,
		// nothing is selected, and the break below still ends the outer loop.
		if (startLocation != string.Empty)
		{
			foreach(TreeNode node in treeView.Nodes)
			{
				if(node.Text == startLocation)
				{
					if (startName != string.Empty)
					{
						foreach(TreeNode node2 in node.Nodes)
						{
							if(node2.Text == startName)
							{
								treeView.SelectedNode = node2;
								break;
							}
						}
					}
					else if (node.Nodes.Count > 0)
					{
						treeView.SelectedNode = node.Nodes[0];
					}
					else
					{
						treeView.SelectedNode = node;
					}
					break;
				}
			}
		}
		else
		{
			// Picks the first child of the top node, normally that location's None store.
			if (treeView.Nodes.Count > 0) treeView.SelectedNode = treeView.TopNode.FirstNode;
		}
	}
	/// <summary>
	/// The click handlers toggle, so both menu items must be unchecked when this runs;
	/// menuRefresh_Click unchecks them before calling it.
	/// </summary>
	private void BuildTree()
	{
		System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
		treeView.BeginUpdate();
		treeView.Nodes.Clear();
		AddLocation(CertificateStoreLocation.CurrentUser);
		AddLocation(CertificateStoreLocation.LocalMachine);
		
		if (allLocations)
		{
			menuOptionsAllLocations.PerformClick();
		}
		if (allNames)
		{
			menuOptionsAllNames.PerformClick();
		}
		treeView.EndUpdate();
		System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
	}
	private void menuOptionsAllLocations_Click(object sender, System.EventArgs e)
	{
		menuOptionsAllLocations.Checked = !menuOptionsAllLocations.Checked;
		if (menuOptionsAllLocations.Checked)
			AddLocations();
		else
			RemoveLocations();
	}

	private void menuOptionsAllNames_Click(object sender, System.EventArgs e)
	{
		menuOptionsAllNames.Checked = !menuOptionsAllNames.Checked;
		if (menuOptionsAllNames.Checked)
		{
			foreach(TreeNode node in treeView.Nodes)
			{
				AddStores(node);
			}
			if (menuOptionsAllLocations.Checked)
			{
				RemoveLocations();
				AddLocations();
			}
		}
		else
		{
			foreach(TreeNode node in treeView.Nodes)
			{
				RemoveStores(node);
			}
		}
	}
	private void AddLocations()
	{
		System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
		AddLocation(CertificateStoreLocation.CurrentService);
		AddLocation(CertificateStoreLocation.CurrentUserGroupPolicy);
		AddLocation(CertificateStoreLocation.Enterprise);
		AddLocation(CertificateStoreLocation.LocalMachineGroupPolicy);
		AddLocation(CertificateStoreLocation.Services);
		AddLocation(CertificateStoreLocation.Users);
	}
	private void AddLocation(CertificateStoreLocation location)
	{
		// Image index 2 marks a location. Tag holds the location enum, which AddStores and
		// menuRefresh_Click cast back.
		TreeNode node = new TreeNode(location.ToString(),2,2);
		node.Tag = location;
		AddStore(node, location, CertificateStoreName.None);
		if(menuOptionsAllNames.Checked)	AddStores(node);
		// A location is shown only if at least one store opened, usually the None store, which
		// AddStore keeps even when empty.
		if (node.Nodes.Count > 0) treeView.Nodes.Add(node);
	}
	private void RemoveLocations()
	{
		// Keeps the first two roots, which BuildTree adds before any other location; for example,
		// with 8 roots it removes indices 7 down to 2.
		for(int i=treeView.Nodes.Count-1; i>1; i--)
		{
			treeView.Nodes.RemoveAt(i);
		}
	}
	private void AddStores(TreeNode node)
	{
		CertificateStoreLocation location = (CertificateStoreLocation)node.Tag;
		System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
		AddStore(node, location, CertificateStoreName.AddressBook);
		AddStore(node, location, CertificateStoreName.Certificate);
		AddStore(node, location, CertificateStoreName.CertificateRevocationList);
		AddStore(node, location, CertificateStoreName.Disallowed);
		AddStore(node, location, CertificateStoreName.My);
		AddStore(node, location, CertificateStoreName.Name);
		AddStore(node, location, CertificateStoreName.Other);
		AddStore(node, location, CertificateStoreName.Ripe);
		AddStore(node, location, CertificateStoreName.Root);
		AddStore(node, location, CertificateStoreName.SecureHostName);
		AddStore(node, location, CertificateStoreName.Trust);
		AddStore(node, location, CertificateStoreName.TrustedPeople);
	}
	/// <summary>
	/// Any exception while opening a store is swallowed, so a store that can't be opened is simply
	/// missing from the tree.
	/// </summary>
	private void AddStore(TreeNode parent, CertificateStoreLocation location, CertificateStoreName name)
	{
		try
		{
			CertificateStore store = new CertificateStore(location, name);
			// Empty named stores are skipped, but None is always kept so that its location still
			// gets a node.
			if (store.Count > 0 || name == CertificateStoreName.None)
			{
				TreeNode node = new TreeNode(name.ToString(),0,1);
				parent.Nodes.Add(node);
				// LastNode is the node just added, so the opened store goes into that node's Tag.
				// Images 0 and 1 are its unselected and selected icons.
				parent.LastNode.Tag = store;
			}
		}
		catch
		{
		}
	}
	private void RemoveStores(TreeNode node)
	{
		// Walks backwards so each removal doesn't shift the indices still to be visited.
		for(int i=node.Nodes.Count-1; i>=0; i--)
		{
			if (node.Nodes[i].Text != CertificateStoreName.None.ToString())
			{
				node.Nodes[i].Remove();
			}
		}
		// Drops the location root when not even the None store is left under it.
		if (node.Nodes.Count == 0) treeView.Nodes.Remove(node);
	}
	private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
	{
		listView.Items.Clear();
		// Location nodes hold an enum in Tag rather than a store, so selecting one clears the list
		// and shows the prompt instead.
		if (e.Node.Tag is CertificateStore)
		{
			CertificateStore store = (CertificateStore)e.Node.Tag;
			foreach(Certificate cert in store)
			{
				ListViewItem item = listView.Items.Add(cert.IssuedTo,3);
				item.SubItems.Add(cert.IssuerName);
				item.SubItems.Add(cert.EmailAddress);
				item.SubItems.Add(cert.ExpirationDate.ToShortDateString());
				item.SubItems.Add(cert.Name);
				item.SubItems.Add(cert.SerialNumber);
				item.SubItems.Add(cert.KeyUsage.ToString());
				item.Tag = cert;
			}
			// Example: 1 certificate gives "There is 1 certificate available in "name""; 3 gives
			// "There are 3 certificates ...".
			if (store.Count == 1)
				lblStatus.Text = "There is 1 certificate";
			else
				lblStatus.Text = "There are " + store.Count + " certificates";
			lblStatus.Text += " available in \"" + store.Name + "\"";
		}
		else
			lblStatus.Text = "Select a folder to view available certificates";
	}
	private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// OK is enabled only while a row is selected, so cmdOK_Click always finds
		// SelectedItems[0].
		if (listView.SelectedIndices.Count>0)
		{
			cmdOK.Enabled = true;
 			lblStatus.Text =  "Press OK to select \"" + listView.SelectedItems[0].Text + "\"";
		}
		else
		{
			cmdOK.Enabled = false;
			lblStatus.Text = "Select certificate and press OK";
		}
	}
	private void panelListView_Leave(object sender, System.EventArgs e)
	{
		// Moving focus out of the panel, for example into the tree, clears the list selection and
		// disables OK again.
		listView.SelectedItems.Clear();
		lblStatus.Text = "Select certificate and press OK";
		cmdOK.Enabled = false;
	}
	private void cmdOK_Click(object sender, System.EventArgs e)
	{
		// The button's DialogResult is OK, so ShowDialog returns OK after this Close.
		SelectedCertificate = (Certificate)listView.SelectedItems[0].Tag;
		Close();
	}
	private void listView_DoubleClick(object sender, System.EventArgs e)
	{
		if (listView.SelectedItems.Count>0)
		{
		    cmdOK.PerformClick();
		}
	}
	private void menuRefresh_Click(object sender, System.EventArgs e)
	{
		string selected = "";
		// With no store node selected, this default store's Location is what the loop below
		// matches against.
		CertificateStore store = new CertificateStore();
		CertificateStoreLocation location;
		if (treeView.SelectedNode != null) 
		{
			selected = treeView.SelectedNode.Text;
			if (treeView.SelectedNode.Tag is CertificateStore)
			{
				store = (CertificateStore)treeView.SelectedNode.Tag;
				location = store.Location;
			}
		}
		// Saves the current toggles and then unchecks them, so that the simulated clicks in
		// BuildTree check them again.
		this.allLocations = menuOptionsAllLocations.Checked;
		this.allNames = menuOptionsAllNames.Checked;
		menuOptionsAllLocations.Checked = false;
		menuOptionsAllNames.Checked = false;
		BuildTree();
		// Reselects the child with the same text under the location of the previously selected
		// store; if none matches, it falls back to the first child of the top node.
		foreach(TreeNode node in treeView.Nodes)
		{
			location = (CertificateStoreLocation)node.Tag;
			if (store.Location == location)
			{
				foreach(TreeNode child in node.Nodes)
				{
					if (child.Text == selected)
					{
						treeView.SelectedNode = child;
						return;
					}
				}
			}
		}
		if (treeView.Nodes.Count > 0) treeView.SelectedNode = treeView.TopNode.FirstNode;
	}
}
