using System.IO;

using Microsoft.Extensions.Configuration;

namespace FendaVia.Influx.Hydra
{
    /// <summary>
    /// Environnement Hydra.
    /// </summary>
    internal static class HydraEnvironment
    {
        /// <summary>
        /// Obtient une valeur indiquant si on utilise une exécution à distance pour les modèles Hydra.
        /// </summary>
        public static bool UseRemoteExecution
        {
            get;
            internal set;
        }

        /// <summary>
        /// Obtient l'adresse du serveur de nœud de calcul Hydra.
        /// </summary>
        public static string RemoteNodeAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Obtient une valeur indiquant si le serveur distant utilise SSL.
        /// </summary>
        public static bool RemoteNodeUseSsl
        {
            get;
            internal set;
        }

        /// <summary>
        /// Obtient le port du service (si <see cref="RemoteNodeAddress"/> non null).
        /// </summary>
        public static string RemoteNodePort
        {
            get;
            internal set;
        }

        /// <summary>
        /// Obtient le nom d'utilisateur pour l'authentification au service (si <see cref="RemoteNodeAddress"/> non null).
        /// </summary>
        public static string RemoteNodeUserName
        {
            get;
            internal set;
        }

        /// <summary>
        /// Obtient le mot de passe d'utilisateur pour l'authentification au service (si <see cref="RemoteNodeAddress"/> non null).
        /// </summary>
        public static string RemoteNodePassword
        {
            get;
            internal set;
        }

        /// <summary>
        /// Initialise l'environnement à partir de la configuration.
        /// </summary>
        /// <param name="configuration"> L'object de configuration. </param>
        public static void InitializeEnvironment(IConfiguration configuration)
        {
            // Binds the "Hydra" section passed in by the module. If that section is absent, Get
            // returns null and the next line throws, so the section has to exist.
            HydraSettings settings = configuration.Get<HydraSettings>();

            // Every value is copied into static state once at startup. Later changes to the
            // configuration are not seen, and the values are shared by every model in the process.
            UseRemoteExecution = settings.UseRemoteExecution;
            RemoteNodeUseSsl = settings.RemoteNodeUseSsl;
            RemoteNodeAddress = settings.RemoteNodeAddress;
            RemoteNodePort = settings.RemoteNodePort;
            RemoteNodeUserName = settings.RemoteNodeUserName;
            RemoteNodePassword = settings.RemoteNodePassword;
        }

        /// <summary>
        /// Obtient le répertoire dans lequel il faut générer les fichiers liés aux modélisations Hydra.
        /// </summary>
        /// <param name="modelName"> Le nom de modèle. </param>
        /// <returns> Le répertoire. </returns>
        public static string GetModelDirectory(string modelName)
        {
            // With remote execution the files go on the network share, so the compute node can
            // read the inputs and write results where this process reads them back. For example,
            // model "Bassin A" maps to <root>/Hydra/<that name, made valid for a file name>.
            return Path.Combine(UseRemoteExecution ? InfluxEnvironment.NetShareDataDirectory : InfluxEnvironment.DataDirectory, "Hydra", PathHelper.GetValidStringForFileName(modelName));
        }
    }
}
