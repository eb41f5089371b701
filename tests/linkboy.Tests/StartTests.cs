using System.Windows.Forms;
using Xunit;

namespace linkboy.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainFormShowsAndCloses()
		{
			var form = new n_App.MainForm();
			form.Show();
			Application.DoEvents();
			Assert.True(form.Visible);
			Assert.Equal("linkboy", form.Text);
			form.Close();
			Assert.True(form.IsDisposed);
		}
	}
}
