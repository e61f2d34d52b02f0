using Microsoft.Web.Management.Client.Win32;
using Microsoft.Win32;
using System.Windows.Forms;

namespace P80ManagerUtil
{
    /// <summary>
    /// Base of the product pages: a label that shows the product, its version and its install folder.
    /// </summary>
    public class P80ActManagerClientPage : ModulePage
    {
        private Label label;

        protected void Initialize()
        {
            label = new Label { Dock = DockStyle.Fill };
            Controls.Add(label);
        }

        protected void InitalizeActivation(string code, string registryKey, string version, string productName)
        {
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryKey);
            label.Text = productName + " " + version + (regKey == null ? " is not installed." : " is installed in " + regKey.GetValue("ProgFiles"));
            regKey?.Close();
        }
    }
}
