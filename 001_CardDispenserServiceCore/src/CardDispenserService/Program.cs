/*
 * Creates the TCP server and SK_AD3 dispenser objects, loads settings from the registry, and
 * passes all three to a Windows service that ServiceBase.Run hosts until it stops.
 */
using CardDispenserService.Networking;
using CardDispenserService.Utils;
using CardDispenserServiceCore.CardDispenser;
using NLog;
using System.ServiceProcess;

namespace CardDispenserService
{
    static class Program
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
	        var server = new DispenserTcpServer();
	        var dispenser = new Dispenser_SK_AD3();
	        var serviceState = RegistryUtil.LoadSettings();
			// The server and dispenser are already built here, so a null settings result just
			// discards them and Main returns without registering any service.
			if (serviceState == null)
			{
				return;
			}
	        ServiceBase[] servicesToRun = new ServiceBase[]
	        {
		        new CardDispernserService(serviceState, server, dispenser)
	        };
	        ServiceBase.Run(servicesToRun);
        }

    }
}
