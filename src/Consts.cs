/*
 * Shared constants for the Hydra integration: the data contract namespace, file and folder names,
 * the text tokens for null and booleans, date formats, rounding precisions and the culture used
 * for Hydra text, plus a factory for this namespace's trace source.
 */
namespace FendaVia.Influx.Hydra;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FendaVia.Em2s;

[ExcludeFromCodeCoverage]
internal static class Consts
{
	public const string DataContractNamespace = "http://schemas.fendavia.example/influx/hydra/1.0.0";

	// File naming for compatibility with Hydra
	public const string FloodInstructionFilePath = @"..\CONS_CRUES.CRU";

	/// <summary>
	/// Hydra text uses these tokens in place of null, false and true.
	/// </summary>
	public const string NullValue = "nul";
	public const string FalseValue = "0";
	public const string TrueValue = "1";

	public const string RunSaveFolderName = "save";

	/// <summary>
	/// The MagesV1 hotstart folder name sits beside the SAVETR name, and callers pick the one that
	/// applies.
	/// </summary>
	public const string RunHotstartFolderNameMagesV1 = "hotstart";
	public const string RunHotstartFolderName = "SAVETR";

	public const string HydraDateTimeFormat = "dd/MM/yyyy HH:mm";

	/// <summary>
	/// The backslash makes h a literal, so an hour of 14 and a minute of 30 end the name as _14h30.
	/// </summary>
	public const string ScenarioFormat = @"yyyy_MM_dd_HH\hmm";

	public const string ExtendedPropertyHydraPipeWithoutPressure = "PipeWithoutPressure";

	public const string GenericNodTypeName = "NOD";

	public const int RoundPrecision = 5;
	public const int RoundPrecisionTwoDigits = 2;
	public const int RoundPrecisionThreeDigits = 3;

	/// <summary>
	/// A fixed en-GB culture keeps number and date text the same whatever the machine's culture is.
	/// </summary>
	public static readonly CultureInfo HydraCulture = new CultureInfo("en-GB");

	public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
	/// <summary>
	/// Two spaces separate the date part from the time part.
	/// </summary>
	public const string DateTimeCmdFormat = "yyyy MM dd  HH mm";

	public const string BoundaryConditionsFileName = "VariablesProcedes.dat";
	public const string FlowBoundariesConditionsFileName = "F_HY.txt";
	public const string FlowBoundariesConditionsFileNameMagesV1 = "mesd.txt";

	public const string LevelBoundariesConditionsFileName = "Niveaux.ZCRU";

	public const string RtcFileName = "etats-contraints.cfg";
	public const string RtcDefaultFileName = "controle_defaut.txt";

	public const string DryWeatherInflowFilename = "apports_temps_sec.qts";

	public const string HydraStorageTankInitFileName = "init_bassin.cfg";

	/// <summary>
	/// The {0} and {1} placeholders in these patterns are filled through string formatting by
	/// callers.
	/// </summary>
	public const string RainMatrixFilenamePattern = "{0}_pluie_radar.txt";
	public const string RainConfigFilenamePattern = "{0}_meteo.plu";
	public const string RainStandardFilenamePattern = "{0}_{1}.rad";

	public const string ReroutingFilename = "deroutage.drt";

	public const string SettingFileName = "parametrage.dat";

	/// <summary>
	/// The trace source is keyed by the namespace of this class.
	/// </summary>
	public static TraceSource CreateTraceSource() => typeof(Consts).Namespace.Create();
}
