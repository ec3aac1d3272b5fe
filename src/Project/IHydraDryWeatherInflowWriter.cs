using System;
using System.Collections.Generic;
using System.IO;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Write a hydra Dry weather inflow texte file.
///     1) in the main folder a file named : TempsSecDebAm.txt use to specify the different time range of the DWI
///     File example :
///     0
///     600
///     3600
///     4000
///     5200
///     6422
///     V1oct02
///     2) in their sub folder specified with the calcul site name a file named Barycentre.txt
///     File example :
///     Qdomestique_habit $HAbit Qana_Autre $scHAutre Qtot $OrganIC
///     1.033	I .77	0
/// </summary>
public interface IHydraDryWeatherInflowWriter
{
    /// <param name="generationDate">Date of rain generation</param>
    /// <param name="inflows">Dry weather inflows</param>
    /// <returns>written dry weather inflow file</returns>
    string Write(DateTime generationDate, IList<HydraDryWeatherInflow> inflows);
}
