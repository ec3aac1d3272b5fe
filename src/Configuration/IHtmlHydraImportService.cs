using FendaVia.Influx.Configuration;
using System;

namespace FendaVia.Influx.Hydra.Configuration
{
    /// <summary>
    /// represent a service for hydra html fragment
    /// </summary>
    public interface IHtmlHydraImportService
    {

        /// <summary>
        /// add an html fragment to the navigation
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="entityTargetId">entity id</param>
        void Update(IConfigurationImportContext context, Guid entityTargetId);
    }
}
