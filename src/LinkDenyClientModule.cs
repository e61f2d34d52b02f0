using System;
using Microsoft.Web.Management.Client;

namespace LinkDenyClient
{
    /// <summary>
    /// The module that IIS Manager loads from the add-on: it registers the LinkDeny page.
    /// </summary>
    public class LinkDenyClientModule : Module
    {
        protected override void Initialize(IServiceProvider serviceProvider, Microsoft.Web.Management.Server.ModuleInfo moduleInfo)
        {
            base.Initialize(serviceProvider, moduleInfo);
            IControlPanel controlPanel = (IControlPanel)serviceProvider.GetService(typeof(IControlPanel));
            controlPanel.RegisterPage(new ModulePageInfo(this, typeof(LinkDenyClientPage), "LinkDeny", "Manages LinkDeny"));
        }
    }
}
