/*
 * CertificateListForm, the dialog both programs open, on the current user's stores, where
 * stubs/server/start.sh put the test client certificate.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;
using Xunit;

/// <summary>
/// Opens CertificateListForm the ways a user does and checks what it reports. The first test shows
/// it modally and answers it with OK, through Dialogs.PickTestClient, and then with Cancel. The
/// others show it modelessly and work its tree, menu and labels directly. Stores are found in the
/// tree by node text through Node.
/// </summary>
public class CertificateTests
{
	static TreeNode Node(TreeNodeCollection nodes, string text)
	{
		// FirstOrDefault gives null when no node has that text, so Node can also be used to assert
		// that a store name is gone.
		return nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text);
	}

	[Fact]
	public void OkReturnsTheSelectedCertificateAndCancelNone()
	{
		Ui.Run(() =>
		{
			CertificateListForm dialog = new CertificateListForm();
			// PickTestClient selects the Test Client row under CurrentUser > None and presses
			// cmdOK, so ShowDialog returns OK with that certificate selected.
			using (new Ui.Answers(Dialogs.PickTestClient))
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
			Assert.Equal("Test Client", dialog.SelectedCertificate.IssuedTo);
			Assert.Equal("Test CA", dialog.SelectedCertificate.IssuerName);
			Assert.Equal("client@example.com", dialog.SelectedCertificate.EmailAddress);

			dialog = new CertificateListForm();
			using (new Ui.Answers(f => { Ui.Click(f, "cmdCancel"); return true; }))
				Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
			// After Cancel the dialog hands back no certificate at all.
			Assert.Null(dialog.SelectedCertificate);
		});
	}

	[Fact]
	public void StoreNamesAreAddedRemovedAndRefreshKeepsTheSelection()
	{
		Ui.Run(() =>
		{
			CertificateListForm dialog = new CertificateListForm();
			dialog.Show();
			TreeView tree = Ui.Find<TreeView>(dialog, "treeView");
			TreeNode user = Node(tree.Nodes, "CurrentUser");
			// Before the menu is used, CurrentUser holds exactly one store name.
			Assert.Single(user.Nodes);
			// This same menu item adds "My" here and removes it again in the last step, so it
			// toggles the store name.
			dialog.Menu.MenuItems[0].MenuItems[1].PerformClick();
			Assert.NotNull(Node(user.Nodes, "My"));
			tree.SelectedNode = Node(user.Nodes, "My");
			Assert.Equal("There is 1 certificate available in \"My\"", Ui.Find<Label>(dialog, "lblStatus").Text);

			// Menu item 0,3 rebuilds the tree, and the asserts show that the selection comes back
			// on the same node under the same parent.
			dialog.Menu.MenuItems[0].MenuItems[3].PerformClick();
			Assert.Equal("My", tree.SelectedNode.Text);
			Assert.Equal("CurrentUser", tree.SelectedNode.Parent.Text);

			dialog.Menu.MenuItems[0].MenuItems[1].PerformClick();
			Assert.Null(Node(Node(tree.Nodes, "CurrentUser").Nodes, "My"));
			dialog.Close();
		});
	}

	[Fact]
	public void TheConstructorsStoreIsSelectedOnOpen()
	{
		Ui.Run(() =>
		{
			// The location and store passed here, CurrentUser and My, are the node the tree
			// selects and the store the list fills from once the form is shown.
			CertificateListForm dialog = new CertificateListForm(false, true, CertificateStoreLocation.CurrentUser, CertificateStoreName.My);
			dialog.Show();
			TreeNode selected = Ui.Find<TreeView>(dialog, "treeView").SelectedNode;
			Assert.Equal("My", selected.Text);
			Assert.Equal("CurrentUser", selected.Parent.Text);
			Assert.Equal("Test Client", Ui.Find<ListView>(dialog, "listView").Items[0].Text);
			dialog.Close();
		});
	}
}
