/*
 * Opens the application's compiled help file in its own process and brings its window to the
 * front. One process is kept in a field: while it is running, later executions only bring that
 * window forward. Its Exited handler releases the process and clears the field, so the next
 * execution starts it again.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core;
using Depiction.Utility;

namespace Depiction.VisualModel.Command.ApplicationCommands
{
    [Obfuscation(StripAfterObfuscation=true,Exclude=true,ApplyToMembers=false)]
    class OpenHelpCommand : AbstractBaseCommand
    {
        private Process process;

        protected override CommandResult Execute()
        {
            if (process == null)
            {
                //get the name of the help file to be loaded
                string filePath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Docs"), string.Format("{0}.chm", UIAccess.Product.ProcessName));
                if (!File.Exists(filePath))
                {
                    string failureMessage = string.Format("Help is not available.  Cannot find help file at {0}", filePath);
                    DepictionAccess.NotificationService.SendNotification(failureMessage);
                    // A missing help file is reported through a notification, yet the command
                    // still returns success.
                    return new CommandResult(true);
                }

                //create a new help window
                process = new Process();
                ProcessStartInfo info = new ProcessStartInfo(filePath);
                info.WindowStyle = ProcessWindowStyle.Normal;
                process.StartInfo = info;
                process.Exited += HelpProcess_Exited;
                // Exited is raised only with EnableRaisingEvents set to true, and it must be
                // raised for the field to be cleared.
                process.EnableRaisingEvents = true;
                process.Start();

                //wait till the main window is ready and pull it to the front
                process.WaitForInputIdle();
                IntPtr mainWindowHandle = process.MainWindowHandle;
                User32.SetForegroundWindow(mainWindowHandle);
            }
            else
            {
                //else pull the window to the forefront
                IntPtr mainWindowHandle = process.MainWindowHandle;
                User32.SetForegroundWindow(mainWindowHandle);
            }
            return new CommandResult(true);
        }

        /// <summary>
        /// Unhooks itself, releases the process's resources and nulls the field, so the next
        /// Execute starts a new help process.
        /// </summary>
        private void HelpProcess_Exited(object source, EventArgs e)
        {
            //unload the exit event handler
            process.Exited -= HelpProcess_Exited;

            process.Close();
            process = null;
        }
    }
}
