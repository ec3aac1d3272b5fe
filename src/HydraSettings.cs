namespace FendaVia.Influx.Hydra
{
    /// <summary>
    /// Hydra settings
    /// </summary>
    public class HydraSettings
    {
        /// <summary>
        /// Use remote execution or not
        /// </summary>
        public bool UseRemoteExecution { get; set; }

        /// <summary>
        /// Indicates if the computer node uses SSL
        /// </summary>
        public bool RemoteNodeUseSsl { get; set; }

        /// <summary>
        /// IP address of the computing node
        /// </summary>
        public string RemoteNodeAddress { get; set; }

        /// <summary>
        /// Port connection of the computing node
        /// </summary>
        public string RemoteNodePort { get; set; }

        /// <summary>
        /// User name for authentication
        /// </summary>
        public string RemoteNodeUserName { get; set; }

        /// <summary>
        /// User credentials
        /// </summary>
        public string RemoteNodePassword { get; set; }
    }
}
