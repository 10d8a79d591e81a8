/*
 * Answers to the dialogs that both programs open: the folder browser and CertificateListForm.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

static class Dialogs
{
	/// <summary>Chooses folder, a folder on the Desktop, in the folder browser.</summary>
	public static Func<Form, bool> ChooseFolder(string folder)
	{
		return dialog =>
		{
			TreeView tree = dialog.Controls.OfType<TreeView>().First();
			tree.Nodes[0].Expand();
			Application.DoEvents();
			tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => folder == Convert.ToString(n.Tag));
			dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
			return true;
		};
	}

	/// <summary>Picks the test client certificate in CurrentUser > None (its My store) and presses OK.</summary>
	public static bool PickTestClient(Form dialog)
	{
		TreeView tree = Ui.Find<TreeView>(dialog, "treeView");
		tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == "CurrentUser").Nodes.Cast<TreeNode>().First(n => n.Text == "None");
		Ui.Find<ListView>(dialog, "listView").Items.Cast<ListViewItem>().First(i => i.Text == "Test Client").Selected = true;
		Ui.Click(dialog, "cmdOK");
		return true;
	}

	/// <summary>The server's TLS log.</summary>
	public static string ServerLog()
	{
		using (StreamReader reader = new StreamReader(new FileStream(Path.Combine(Ui.ServerHome, "..", "tls.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			return reader.ReadToEnd();
	}
}
