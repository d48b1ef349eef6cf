/*
 * Reports which Windows release is running and asks the system to shut down, reboot, log off,
 * power off, lock, sleep or hibernate. Shutdown, reboot, log-off and power-off go through DoExit,
 * which calls the WMI Win32Shutdown method with one of the FLAG_ values. Locking uses user32's
 * LockWorkStation, and sleep and hibernate use Windows Forms' SetSuspendState. Only Shutdown
 * catches failures, showing them in a WPF message box.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;

namespace branolix.m.Common
{
    public static class Windows
    {
        public enum WindowsVersion
        {
            Unknown,
            Win2000,
            WinXP,
            WinVista,
            Windows7,
            Windows8
        }

        /// <summary>
        /// Maps only NT 5.0, 5.1, 6.0, 6.1 and 6.2; every other major and minor pair, including later
        /// releases, gives Unknown.
        /// </summary>
        public static WindowsVersion Version
        {
            get
            {
                if (Environment.OSVersion.Version.Major == 5)
                {
                    if (Environment.OSVersion.Version.Minor == 1)
                    {
                        return WindowsVersion.WinXP;
                    }
                }
                if (Environment.OSVersion.Version.Major == 5)
                {
                    if (Environment.OSVersion.Version.Minor == 0)
                    {
                        return WindowsVersion.Win2000;
                    }
                }
                if (Environment.OSVersion.Version.Major == 6)
                {
                    if (Environment.OSVersion.Version.Minor == 0)
                    {
                        return WindowsVersion.WinVista;
                    }
                }
                if (Environment.OSVersion.Version.Major == 6)
                {
                    if (Environment.OSVersion.Version.Minor == 1)
                    {
                        return WindowsVersion.Windows7;
                    }
                }
                if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 2)
                    return WindowsVersion.Windows8;
                
                return WindowsVersion.Unknown;
            }
        }

        [DllImport("user32.dll")]
        private static extern bool LockWorkStation();
        
        /// <summary>
        /// Loads the Win32_OperatingSystem class, turns on privileges for its scope and invokes
        /// Win32Shutdown with the given flag on each operating-system instance WMI returns. The
        /// method's result object is not inspected, so a refused request raises no error here.
        /// </summary>
        private static void DoExit(int flag)
        {
            ManagementClass mcWin32 = new ManagementClass("Win32_OperatingSystem");
            mcWin32.Get();

            // You can't shutdown without security privileges
            mcWin32.Scope.Options.EnablePrivileges = true;
            // The parameter object is fetched once and reused for every instance in the loop
            // below.
            ManagementBaseObject mboShutdownParams =
                     mcWin32.GetMethodParameters("Win32Shutdown");

            // Flag 1 means we want to shut down the system. Use "2" to reboot.
            mboShutdownParams["Flags"] = Convert.ToString(flag);
            mboShutdownParams["Reserved"] = "0";
            foreach (ManagementObject manObj in mcWin32.GetInstances())
            {
                ManagementBaseObject mboShutdown = manObj.InvokeMethod("Win32Shutdown",
                                                               mboShutdownParams, null);
            }
        }

        // Okay, this part confuses me a little, I found the codes here: 
        //        http://msdn2.microsoft.com/en-us/library/aa394058.aspx
        // FYI, they are:
        //
        //    0 Log Off
        //    4 Forced Log Off (0 + 4)
        //    1 Shutdown
        //    5 Forced Shutdown (1 + 4)
        //    2 Reboot
        //    6 Forced Reboot (2 + 4)
        //    8 Power Off
        //    12 Forced Power Off (8 + 4)

        public const int FLAG_LOGOFF = 0x0;
        public const int FLAG_FORCELOGOFF = 0x0 + 0x4;
        public const int FLAG_SHUTDOWN = 0x1;
        public const int FLAG_FORCESHUTDOWN = 0x1 + 0x4;
        public const int FLAG_REBOOT = 0x2;
        public const int FLAG_FORCEREBOOT = 0x2 + 0x4;
        public const int FLAG_POWEROFF = 0x8;
        public const int FLAG_FORCEPOWEROFF = 0x8 + 0x4;

        // Dude, could this be any easier? Hooray!
        public static void Shutdown(Boolean force = false)
        {
            // A WMI failure, such as missing rights, is shown to the user instead of thrown.
            // Reboot, LogOff and PowerOff have no such handler, so their exceptions reach the
            // caller.
            try
            {
                if (force)
                {
                    DoExit(FLAG_FORCESHUTDOWN);
                }
                else
                {
                    DoExit(FLAG_SHUTDOWN);
                }
            }
            catch (Exception ex)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("Not able to shutdown Windows!" + Environment.NewLine + "Exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static void Reboot(Boolean force = false)
        {
            if (force)
            {
                DoExit(FLAG_FORCEREBOOT);
            }
            else
            {
                DoExit(FLAG_REBOOT);
            }
        }

        public static void LogOff(Boolean force = false)
        {
            if (force)
            {
                DoExit(FLAG_FORCELOGOFF);
            }
            else
            {
                DoExit(FLAG_LOGOFF);
            }
        }

        public static void PowerOff(Boolean force = false)
        {
            if (force)
            {
                DoExit(FLAG_FORCEPOWEROFF);
            }
            else
            {
                DoExit(FLAG_POWEROFF);
            }
        }

        public static void Lock()
        {
            // The bool that LockWorkStation returns is discarded, so the caller learns nothing
            // about whether the lock took effect.
            LockWorkStation();
        }

        public static void Standby(Boolean force = false)
        {
            // Passes force through as SetSuspendState's force argument, and passes true to disable
            // wake events, so timers can't wake the machine. The result is not handed back to the
            // caller.
            Boolean success = System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Suspend, force, true);
        }

        public static void Hibernate(Boolean force = false)
        {
            // Makes the same call as Standby but with PowerState.Hibernate, with the same handling
            // of force and wake events.
            Boolean success = System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Hibernate, force, true);
        }
    }
}
