// Stand-in for the configuration-manager console's login dialog (AdminUI.WqlQueryEngine.Login): shows why the
// connection failed and asks for a user name and password.
using System.Drawing;
using System.Windows.Forms;

namespace AdminUI.WqlQueryEngine
{
    public class Login : Form
    {
        private TextBox textBoxUserName = new TextBox { Name = "textBoxUserName", Location = new Point(90, 50), Width = 200 };
        private TextBox textBoxPassword = new TextBox { Name = "textBoxPassword", Location = new Point(90, 80), Width = 200, UseSystemPasswordChar = true };

        public Login(string stringErrorMessage)
        {
            Text = "Login";
            ClientSize = new Size(310, 150);
            Button buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(130, 115), DialogResult = DialogResult.OK };
            Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Location = new Point(215, 115), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { new Label { Text = stringErrorMessage, Location = new Point(10, 10), Size = new Size(290, 35) },
                new Label { Text = "User name:", Location = new Point(10, 53), AutoSize = true }, textBoxUserName,
                new Label { Text = "Password:", Location = new Point(10, 83), AutoSize = true }, textBoxPassword, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        public string UserName { get { return textBoxUserName.Text; } }
        public string Password { get { return textBoxPassword.Text; } }
    }
}
