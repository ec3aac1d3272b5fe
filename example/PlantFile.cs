using System.Globalization;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hosting;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;

namespace Hydra.Example;

/// <summary>
/// The host's part: the plant file, a small text file with what the plant's asset register holds for a
/// model, i.e. its rectangular gates and the equipment constraints that tie the model's Hydra valves to them.
/// One record a line, fields separated by ';', numbers with a '.' decimal point, an empty field for a value
/// the register does not give; blank lines and lines starting with '#' are skipped:
/// <code>
/// gate;&lt;mnemonic&gt;;&lt;invert&gt;;&lt;roof&gt;;&lt;opening direction: Up|Down|Unknown&gt;;&lt;100 % open position&gt;;&lt;0 % open position&gt;[;&lt;name&gt;]
/// constraint;&lt;Hydra valve id (its name in the model, e.g. SM1_QMV_V1)&gt;;&lt;gate mnemonic&gt;
/// </code>
/// The constraint lines make one equipment-constraints entity of the model.
/// </summary>
public sealed class PlantFile
{
    private PlantFile(IReadOnlyList<RectangularGate> gates, EquipmentConstraints constraints)
    {
        Gates = gates;
        Constraints = constraints;
    }

    public IReadOnlyList<RectangularGate> Gates { get; }

    public EquipmentConstraints Constraints { get; }

    /// <summary>Reads <paramref name="path"/> and adds its gates and the model's equipment constraints to the host's store.</summary>
    public static PlantFile Load(StandInHost host, HydraModel model, string path)
    {
        var plant = Read(path);
        plant.Constraints.Name = $"{model.Name} equipment constraints";
        plant.Constraints.Parent = model;

        // A mnemonic names one gate of the register: the store must not hold another of the same mnemonic.
        var known = host.EntityStore.GetAll<RectangularGate>().Select(g => g.Mnemonic).ToHashSet();
        var taken = plant.Gates.FirstOrDefault(g => known.Contains(g.Mnemonic));
        if (taken != null)
        {
            throw new InvalidDataException($"{path}: the gate {taken.Mnemonic} is already in the store.");
        }

        host.EntityStore.AddRange(plant.Gates);
        host.EntityStore.Add(plant.Constraints);
        return plant;
    }

    public static PlantFile Read(string path)
    {
        var gates = new List<RectangularGate>();
        var constraints = new EquipmentConstraints();
        var number = 0;
        foreach (var line in File.ReadLines(path))
        {
            number++;
            var text = line.Trim();
            if (text.Length == 0 || text.StartsWith('#'))
            {
                continue;
            }

            var fields = text.Split(';').Select(f => f.Trim()).ToArray();
            string Error(string what) => $"{path}, line {number}: {what}";
            switch (fields[0].ToLowerInvariant())
            {
                case "gate" when fields.Length is 7 or 8:
                    if (fields[1].Length == 0 || gates.Any(g => g.Mnemonic == fields[1]))
                    {
                        throw new InvalidDataException(Error(fields[1].Length == 0 ? "the gate has no mnemonic." : $"the gate {fields[1]} is given twice."));
                    }

                    if (!Enum.TryParse<OpeningDirectionEnum>(fields[4], true, out var direction) || int.TryParse(fields[4], out _))
                    {
                        throw new InvalidDataException(Error($"'{fields[4]}' is not an opening direction (Up, Down or Unknown)."));
                    }

                    gates.Add(new RectangularGate
                    {
                        Mnemonic = fields[1],
                        Name = fields.Length == 8 && fields[7].Length > 0 ? fields[7] : fields[1],
                        LowInvert = ReadNumber(fields[2], Error),
                        OrificeHeight = ReadNumber(fields[3], Error),
                        OpeningDirection = direction,
                        HundredPercentOpenPosition = ReadNumber(fields[5], Error),
                        ZeroPercentOpenPosition = ReadNumber(fields[6], Error),
                    });
                    break;
                case "constraint" when fields.Length == 3 && fields[1].Length > 0 && fields[2].Length > 0:
                    constraints.EquipmentConstraintHydraulicSingleElementRulesMapping.Add(new EquipmentConstraintHydraulicSingleElementRuleMapping
                    {
                        ModelEntityIdentifier = fields[1],
                        PlantEntityMnemonic = fields[2],
                    });
                    break;
                default:
                    throw new InvalidDataException(Error("expected 'gate;mnemonic;invert;roof;direction;100% open;0% open[;name]' or 'constraint;valve;gate'."));
            }
        }

        return new PlantFile(gates, constraints);
    }

    private static double? ReadNumber(string field, Func<string, string> error)
    {
        if (field.Length == 0)
        {
            return null;
        }

        return double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
            ? value
            : throw new InvalidDataException(error($"'{field}' is not a number."));
    }
}
