namespace FendaVia.Influx.Hydra.Configuration;

using System;
using FendaVia.Influx.Hydra.Entities;

/// <summary>
/// What an import works on: the model (its folder, format and projection) and the working directory
/// of the host's import.
/// </summary>
public class HydraModelImportContext
{
    public HydraModelImportContext(HydraModel model, string workingDirectory)
    {
        ArgumentNullException.ThrowIfNull(model);

        this.Model = model;
        this.WorkingDirectory = workingDirectory;
    }

    public HydraModel Model { get; }

    public string WorkingDirectory { get; }
}
