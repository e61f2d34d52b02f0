/*
 * Adds a task to a management console page that opens or brings forward an external manager
 * program. The nested task list checks a registry key under the local machine hive, stores the
 * program folder it reads there in a static field, and offers one "Actions" item only when the key
 * exists. Picking that item runs OpenWG, which switches to an already running copy or starts the
 * executable from the stored folder. The page runs its activation setup only on first activation.
 */
using System;
using System.Collections.Generic;
using P80ManagerUtil;
using Microsoft.Web.Management.Client.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Microsoft.Web.Management.Client;
using System.Collections;
using System.Windows.Forms;

namespace LinkDenyClient
{
    class LinkDenyClientPage : P80ActManagerClientPage
    {
        #region WinAPI
        /// <summary>
        /// Win32 import that OpenWG uses to bring another process's main window to the front.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
        #endregion

        /// <summary>
        /// Created once, on the first read of Tasks, and reused on later reads.
        /// </summary>
        private PageTaskList tasklist;

        protected override Microsoft.Web.Management.Client.TaskListCollection Tasks
        {
            get
            {

                if (tasklist == null)
                {

                    tasklist = new PageTaskList(this);
                }
                
                // add one thing
                Microsoft.Web.Management.Client.TaskListCollection result = base.Tasks;
                result.Add(tasklist);

                return result;
            }
        }

        protected override void OnActivated(bool initialActivation)
        {
            base.OnActivated(initialActivation);

            // Setup runs only on the first activation; later activations do only the base work.
            if (initialActivation == true)
                InitalizeActivation("9", @"SOFTWARE\Melvevio\LinkDeny","2.0.0.0","LinkDeny");

            
        }
     
        public LinkDenyClientPage()
        {
            //Initializing the pages objects

            this.Initialize();
           
        }


        private sealed class PageTaskList : TaskList
        {
            LinkDenyClientPage owner;
            /// <summary>
            /// Static, so it is shared by all instances; IsProductInstalled sets it and OpenWG
            /// reads it, so OpenWG relies on GetTaskItems having found the key first.
            /// </summary>
            static string sapppath;

            public PageTaskList(LinkDenyClientPage owner)
            {
                this.owner = owner;
            }


            public override ICollection GetTaskItems()
            {



                ArrayList itemList = new ArrayList();

                
               

                // If the key is absent the list stays empty and no action is shown.
                if (IsProductInstalled(9, ref sapppath) == true)
                {
                   
                        // The first argument names the method to call when the item is chosen, so
                        // it must match OpenWG.
                        itemList.Add(new Microsoft.Web.Management.Client.Win32.MethodTaskItem("OpenWG", "Open LinkDeny Manager...",
                        "Actions"));

                   
                }
                

                return itemList;
            }

            public void LDTest()
            {
                 MessageBox.Show("Test page", "LinkDeny", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            public void OpenWG()
            {
                Process[] running;
            
                  running = Process.GetProcessesByName("LinkDeny");

                    if (running.Length > 0)
                    {
                        foreach (Process process in running)
                        {
                            LinkDenyClientPage.SwitchToThisWindow(process.MainWindowHandle, true);



                            // Only the first matching process is switched to.
                            break;
                        }
                    }
                    else
                    {
                        Process manager = new Process();
                        // The working directory is the installed folder; Dispose afterwards frees
                        // only the handle, and the started program keeps running.
                        manager.StartInfo.WorkingDirectory = sapppath;
                        manager.StartInfo.FileName = sapppath + "\\LinkDeny.exe";
                        manager.Start();
                        manager.Dispose();
                    }

                    // Handles from GetProcessesByName are released on both branches.
                    foreach (Process process in running)
                        process.Dispose();
               

            }
            
            /// <summary>
            /// Only code 9 is recognized; any other code returns false and leaves spath unchanged.
            /// </summary>
            private bool IsProductInstalled(int icode, ref string spath)
             {
                
                
                RegistryKey RegKey;



                switch (icode)
                {
                    //LinkDeny
                    case 9:
                        //Look into the registry
                        RegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Melvevio\LinkDeny", false);

                        if (RegKey == null)
                        {
                            return false;
                        }
                        else
                        {
                            //check the path
                            spath = (string)RegKey.GetValue("ProgFiles");
                            RegKey.Close();
                            // Returns true whenever the key exists, even if the ProgFiles value is
                            // absent and spath becomes null.
                            return true;
                        }
                   

                }

                return false;
            }

        }
    }
}
