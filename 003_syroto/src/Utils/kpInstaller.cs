/*
 * Before both install and uninstall, it reads the "ServiceName" app setting from the configuration
 * of the assembly being installed. It then gives each ServiceInstaller in Installers that name and
 * appends the name to a non-empty display name. Doing the same before uninstall lets removal
 * target the renamed service.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.IO;
using syroto.Utils;

namespace syroto.Utils
{
    [RunInstaller(true)]
    public class kpInstaller : Installer
    {
        public kpInstaller()
            : base()
        {        
        }

        private string GetServiceName()
        {
            // Only the file name of the "assemblypath" context parameter is kept and passed to
            // OpenExeConfiguration to find the config.
            string filename = Path.GetFileName(Context.Parameters["assemblypath"].ToString());
            return Configurations.GetAppSetting("ServiceName", filename);
        }

        private void SetServiceName(string serviceName)
        {
            foreach (Installer ins in this.Installers)
            {
                if (ins is ServiceInstaller)
                {
                    ((ServiceInstaller)ins).ServiceName = serviceName;
                    string displayName = ((ServiceInstaller)ins).DisplayName;
                    // For example, display name "Worker" and service name "W2" give "Worker (W2)";
                    // an empty display name is left as it is.
                    if (!string.IsNullOrEmpty(displayName))
                        ((ServiceInstaller)ins).DisplayName = string.Format("{0} ({1})", displayName, serviceName);
                }
            }
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);
            
            string serviceName = GetServiceName();    
            // A missing or empty setting leaves the installers' own names unchanged.
            if (!string.IsNullOrEmpty(serviceName))
                SetServiceName(serviceName);
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);

            string serviceName = GetServiceName();    
            if (!string.IsNullOrEmpty(serviceName))
                SetServiceName(serviceName);
        }


    }
}
