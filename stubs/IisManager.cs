// Stand-in for IIS Manager, the host that loads this add-on: the members of its client API
// that the add-on calls, and a small window that opens a registered page with its tasks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Web.Management.Client;
using Microsoft.Web.Management.Client.Win32;

namespace Microsoft.Web.Management.Server
{
    public class ModuleInfo { }
}

namespace Microsoft.Web.Management.Client
{
    public abstract class Module
    {
        protected internal virtual void Initialize(IServiceProvider serviceProvider, Server.ModuleInfo moduleInfo) { }
    }

    public interface IControlPanel
    {
        void RegisterPage(ModulePageInfo pageInfo);
    }

    public class ModulePageInfo
    {
        /// <summary>
        /// This stub keeps only the page type and title and drops the module and description,
        /// whereas the library's ModulePageInfo also exposes them, as AssociatedModule and
        /// Description.
        /// </summary>
        public ModulePageInfo(Module module, Type pageType, string title, string description)
        {
            PageType = pageType;
            Title = title;
        }

        public Type PageType { get; }
        public string Title { get; }
    }

    public abstract class TaskList
    {
        public abstract ICollection GetTaskItems();

        // Runs the list's public method of that name.
        public virtual object InvokeMethod(string methodName, object userData)
        {
            return GetType().GetMethod(methodName).Invoke(this, null);
        }
    }

    public class TaskListCollection : List<TaskList> { }
}

namespace Microsoft.Web.Management.Client.Win32
{
    public class ModulePage : UserControl
    {
        // A new, empty collection on each read.
        protected internal virtual TaskListCollection Tasks => new TaskListCollection();

        protected internal virtual void OnActivated(bool initialActivation) { }
    }

    public class MethodTaskItem
    {
        public MethodTaskItem(string methodName, string text, string category)
        {
            MethodName = methodName;
            Text = text;
        }

        public string MethodName { get; }
        public string Text { get; }
    }

    public class Shell : IControlPanel, IServiceProvider
    {
        public readonly List<ModulePageInfo> Pages = new List<ModulePageInfo>();

        public object GetService(Type serviceType) => serviceType == typeof(IControlPanel) ? this : null;

        public void RegisterPage(ModulePageInfo pageInfo) => Pages.Add(pageInfo);

        public void Load(string assemblyPath)
        {
            foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
                if (type.IsSubclassOf(typeof(Module)))
                    ((Module)Activator.CreateInstance(type)).Initialize(this, new Server.ModuleInfo());
        }

        // The page beside a panel with a button for each task.
        public static Form Open(ModulePageInfo pageInfo)
        {
            ModulePage page = (ModulePage)Activator.CreateInstance(pageInfo.PageType, true);
            FlowLayoutPanel tasks = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown };
            Form form = new Form { Text = pageInfo.Title };
            page.Dock = DockStyle.Fill;
            form.Controls.Add(page);
            form.Controls.Add(tasks);
            page.OnActivated(true);
            foreach (TaskList list in page.Tasks)
                foreach (MethodTaskItem item in list.GetTaskItems())
                {
                    Button button = new Button { Text = item.Text, AutoSize = true };
                    button.Click += (sender, e) => list.InvokeMethod(item.MethodName, null);
                    tasks.Controls.Add(button);
                }
            return form;
        }

        [STAThread]
        static void Main(string[] args)
        {
            Shell shell = new Shell();
            shell.Load(args[0]);
            Application.Run(Open(shell.Pages[0]));
        }
    }
}
