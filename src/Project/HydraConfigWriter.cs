/*
 * Builds the Hydra config.cmd text as one [Commun] section of name = value lines and returns it as
 * a string. Write calls the Append helpers in a fixed order: dates and durations, steps, the flood
 * instruction file, hotstart keys, run mode and a closing blank line. All helpers add to the
 * single content builder. HydraConfigInputWriter creates a new writer for each file and writes the
 * returned text to the scenario's .cmd file in the run directory.
 */
using System;
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Config writter (c) for Hydra.
    /// </summary>
    public class HydraConfigWriter : IHydraConfigWriter
    {
        public string Write(HydraModelRunStartInfo startInfo, HydraRunConfiguration runConfiguration,
            HydraModelExecution hotstart, bool hasVariableLevelBoundariesConditions, bool magesV1Model)
        {
            // Only startInfo is checked here. hotstart may be null, in which case AppendHotstart
            // writes placeholder values instead of hotstart paths.
            ValidationHelper.IsNotNull(startInfo);
        
            AppendHeader("Commun");
            // Dates, like numbers, are written in HydraCulture.
            AppendElement("debut", startInfo.TimeOfForecast.ToString(Consts.HydraDateTimeFormat, Consts.HydraCulture));
            AppendElement("debut_separe", startInfo.TimeOfForecast.ToString(Consts.DateTimeCmdFormat, Consts.HydraCulture));
            // End of the forecast window: with TimeOfForecast 12:00 and a 48 h Forecast, this is
            // two days later at 12:00.
            AppendElement("fin_separe", (startInfo.TimeOfForecast + startInfo.Forecast).ToString(Consts.DateTimeCmdFormat, Consts.HydraCulture));
            // TimeSpan values pass through ToValue as total hours with three decimals, so a 48 h
            // Forecast is written as 48.000 using HydraCulture's decimal separator.
            AppendElement("tfinh", startInfo.Forecast);

            AppendElement("tinih", startInfo.Hindcast);
            // Negated hindcast: a 24 h Hindcast gives tinih 24.000 and trstarth -24.000, placing
            // the restart before the forecast time.
            AppendElement("trstarth", -startInfo.Hindcast);
        
            AppendElement("tsaveh", startInfo.SaveTime);
            AppendElement("date_saveh", (startInfo.TimeOfForecast + startInfo.SaveTime).ToString(Consts.DateTimeCmdFormat, Consts.HydraCulture));
            // Run start date, which is the forecast time minus the hindcast. AppendHotstart writes
            // the same value for debut_savetr.
            AppendElement("date_ini", (startInfo.TimeOfForecast - startInfo.Hindcast).ToString(Consts.DateTimeCmdFormat, Consts.HydraCulture));

            // Integers and any other value that is neither TimeSpan nor DateTime are written with
            // their plain ToString.
            AppendElement("ioption_sav", 1);
            AppendElement("time_step", runConfiguration.InputTimeStep);
            AppendElement("report_step", runConfiguration.ReportStep);

            AppendFloodInstructions(hasVariableLevelBoundariesConditions);

            AppendHotstart(hotstart, startInfo, magesV1Model);

            AppendRunMode(startInfo.RunMode);

            AppendLine();

            return content.ToString();
        }

        private void AppendFloodInstructions(bool hasVariableLevelBoundariesConditions)
        {
            this.AppendElement("cons_crues", hasVariableLevelBoundariesConditions ? Consts.FloodInstructionFilePath : Consts.NullValue);
        }

        private void AppendHotstart(HydraModelExecution hotstart, HydraModelRunStartInfo startInfo, bool magesV1Model)
        {
            // scenario_ini is written only for MagesV1 models, and in both branches. The key set
            // therefore depends on the model version but not on whether a hotstart exists.
            if (hotstart != null)
            {
                // Hotstart data is read from a hotstart folder one level up from the run
                // directory. The save directory carries the hotstart run number, so run 7 gives
                // SAVETR7.
                AppendElement("rep_ini", @"..\hotstart");
                if(magesV1Model)
                {
                    AppendElement("scenario_ini", hotstart.GetScenarioName());
                }
                AppendElement("has_savetr", 1);
                AppendElement("rep_savetr", $"SAVETR{hotstart.RunNumber}");
                AppendElement("debut_savetr", (startInfo.TimeOfForecast - startInfo.Hindcast).ToString(Consts.DateTimeCmdFormat, Consts.HydraCulture));
            }
            else
            {
                // Without a hotstart, every key is still written, using Consts.NullValue or
                // has_savetr 0, so the file keeps the same keys.
                AppendElement("rep_ini", Consts.NullValue);
                if(magesV1Model)
                {
                    AppendElement("scenario_ini", Consts.NullValue);
                }
                AppendElement("has_savetr", 0);
                AppendElement("rep_savetr", Consts.NullValue);
                AppendElement("debut_savetr", Consts.NullValue);
            }
        }

        private void AppendRunMode(HydraRunMode mode)
        {
            // Only Network and Complex are mapped. Any other mode throws after the earlier keys
            // have already been added to content.
            switch (mode)
            {
                case HydraRunMode.Network:
                    AppendElement("scenario_ref", "REFR");
                    AppendElement("mode_groupage", "cascade");
                    break;

                case HydraRunMode.Complex:
                    AppendElement("scenario_ref", "REFC");
                    AppendElement("mode_groupage", "global");
                    break;

                default:
                    throw new System.InvalidOperationException($"Run mode '{mode}' not handled");
            }
        }

        private void AppendLine()
        {
            this.content.AppendLine();
        }

        private void AppendHeader(string name)
        {
            this.content.AppendLine($"[{name}]");
        }

        private void AppendElement(string name, object value)
        {
            this.content.AppendLine($"{name} = {ToValue(value)}");
        }

        /// <summary>
        /// null becomes Consts.NullValue. TimeSpan is converted to hours and DateTime to the Hydra
        /// date format, both in HydraCulture.
        /// </summary>
        private string ToValue(object value)
        {
            if (value == null)
            {
                return Consts.NullValue;
            }

            if (value is TimeSpan)
                return ((TimeSpan)value).TotalHours.ToString("0.000", Consts.HydraCulture);

            if (value is DateTime)
                return ((DateTime)value).ToString(Consts.HydraDateTimeFormat, Consts.HydraCulture);

            return value.ToString();
        }
        /// <summary>
        /// Shared by every Append helper and never cleared, so an instance accumulates the text of
        /// every Write call made on it.
        /// </summary>
        private readonly StringBuilder content = new StringBuilder();
    }
}
