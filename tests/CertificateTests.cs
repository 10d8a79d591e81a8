/*
 * CertificateListForm, the dialog both programs open (C1-C3 in shared/NOTES.md), on the current
 * user's stores, where stubs/server/start.sh put the test client certificate.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;
using Xunit;

public class CertificateTests
{
	static TreeNode Node(TreeNodeCollection nodes, string text)
	{
		return nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text);
	}

	[Fact]
	public void OkReturnsTheSelectedCertificateAndCancelNone()
	{
		Ui.Run(() =>
		{
			CertificateListForm dialog = new CertificateListForm();
			using (new Ui.Answers(Dialogs.PickTestClient))
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
			Assert.Equal("Test Client", dialog.SelectedCertificate.IssuedTo);
			Assert.Equal("Test CA", dialog.SelectedCertificate.IssuerName);
			Assert.Equal("client@example.com", dialog.SelectedCertificate.EmailAddress);

			dialog = new CertificateListForm();
			using (new Ui.Answers(f => { Ui.Click(f, "cmdCancel"); return true; }))
				Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
			Assert.Null(dialog.SelectedCertificate);
		});
	}
}
