/*
 * Runs the process as a Windows service hosting a single IndexManager instance.
 */
namespace NCIndex
{
    using System.ServiceProcess;

    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new IndexManager() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
