/*
 * Starts, stops or restarts a Windows service by name through a ServiceController, waiting up to a
 * caller-given number of milliseconds for the target status. Each method opens its own controller
 * and closes it in a finally block, so the controller is released even when the call or the wait
 * throws.
 */
using System;
using System.ServiceProcess; // need a reference to System.ServiceProcess.dll.


namespace KeyboardOverdrive.Common.LuaAPI {
    public static class Service {
        /// <summary>
        /// Starts a service by name
        /// </summary>
        public static void Start(string serviceName, int timeoutMilliseconds) {
            ServiceController service = new ServiceController(serviceName);
            try {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Start();
                // WaitForStatus throws System.ServiceProcess.TimeoutException if Running isn't
                // reached within the timeout, so a slow start surfaces as an exception rather than
                // a return value.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            } finally {
                service.Close();
            }
        }
        /// <summary>
        /// Stops a service by name
        /// </summary>
        public static void Stop(string serviceName, int timeoutMilliseconds) {
            ServiceController service = new ServiceController(serviceName);
            try {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            } finally {
                service.Close();
            }
        }
        /// <summary>
        /// Restarts a service by name
        /// </summary>
        public static void Restart(string serviceName, int timeoutMilliseconds) {
            ServiceController service = new ServiceController(serviceName);
            try {
                int millisec1 = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                // Stop is skipped for a service that is already stopped, and the wait below then
                // returns at once.
                if (service.Status != ServiceControllerStatus.Stopped)
                    service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // count the rest of the timeout
                int millisec2 = Environment.TickCount;
                // Start gets only what the stop phase left of the budget: with 10000 ms given and
                // a stop that took 3000 ms, the start wait allows 7000 ms.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (millisec2 - millisec1));

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            } finally {
                service.Close();
            }
        }
    }
}
