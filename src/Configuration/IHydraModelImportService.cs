namespace FendaVia.Influx.Hydra.Configuration
{
    /// <summary>
    /// Represents a service that import hydra models files
    /// </summary>
    public interface IHydraModelImportService
    {
        /// <summary>
        /// Import a hydraulic model
        /// </summary>
        /// <param name="context">context</param>        
        HydraModelImportResult Import(HydraModelImportContext context);
    }
}
