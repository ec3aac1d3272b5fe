/*
 * Turns the Hydra equipment read into a HydraModelImport into new model entities of one target
 * type, copying property values by reflection. A caller gets an instance from Create, registers
 * source-to-target property pairs with chained Add calls, then calls Process. Process builds one
 * entity per matching source object and hands it to ProcessProperties, which copies every
 * registered pair. Scalar values are assigned, while collection values are copied element by
 * element into the target's own collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Import.Service;

/// <summary>
///     A service to convert Hydra equipment (read from CSV files) to model equipment types
/// </summary>
public class HydraEquipmentConverter<THydraEquipment, THydraEntity>
    where THydraEquipment : IHydraEquipment
    where THydraEntity : ModelEquipment
{
    /// <remarks>
    ///     To conform with the HydraCsvReader.Process() method's parameter.
    /// </remarks>
    private readonly HydraModelImport _import;

    /// <summary>
    ///     Model in which Hydra equipments are converted too
    /// </summary>
    private readonly HydraModel _model;


    ///     Dictionary for MatchedProperties : Source Property to Target Property
    private readonly Dictionary<PropertyInfo, PropertyInfo> _properties = new();

    /// <summary>
    /// Errors raised while copying a property are written here before being rethrown.
    /// </summary>
    private readonly TraceSource _trace = Consts.CreateTraceSource();

    protected HydraEquipmentConverter(HydraModel model, HydraModelImport import)
    {
        _model = model;
        _import = import;
    }

    public static HydraEquipmentConverter<THydraEquipment, THydraEntity> Create(HydraModel model,
        HydraModelImport import)
    {
        return new HydraEquipmentConverter<THydraEquipment, THydraEntity>(model, import);
    }

    /// <summary>
    ///     Generates a collection of model equipment type from a collection of Hydra type
    /// </summary>
    internal IEnumerable<THydraEntity> Process()
    {
        var hydraObjects = _import.Equipments.OfType<THydraEquipment>();
        var result = new List<THydraEntity>();

        foreach (var hydraObject in hydraObjects)
        {
            // THydraEntity needs a public parameterless constructor, because the entity is created
            // by reflection.
            var item = Activator.CreateInstance<THydraEntity>();

            // Required properties
            item.Name = hydraObject.Id;
            item.Parent = _model;
            item.ExternalId = hydraObject.Id;

            // Runs after the required fields are set, so a registered pair that targets Name or
            // ExternalId replaces them with the mapped value.
            ProcessProperties(hydraObject, item);

            result.Add(item);
        }

        return result;
    }

    /// <summary>
    ///     Generic method to add property to Dictionary for MatchedProperties (Source and Target)
    /// </summary>
    internal HydraEquipmentConverter<THydraEquipment, THydraEntity> Add<TPropertyCsv, TPropertyEquipment>(
        Expression<Func<THydraEquipment, TPropertyCsv>> hydraExpression,
        Expression<Func<THydraEntity, TPropertyEquipment>> influxExpression)
    {
        // Each expression must be a plain property access such as e => e.Id, because only the
        // member name is taken and then looked up again on the type.
        var leftPropertyName = (hydraExpression.Body as MemberExpression).Member.Name;
        var rightPropertyName = (influxExpression.Body as MemberExpression).Member.Name;

        var pLeft = typeof(THydraEquipment).GetProperty(leftPropertyName);
        var pRight = typeof(THydraEntity).GetProperty(rightPropertyName);

        // Each source property keeps only its first target. A later Add with the same source, such
        // as a second pair from Id, is dropped without error, and so is a pair where either name
        // is not a public property.
        if (pLeft != null && pRight != null && !_properties.ContainsKey(pLeft))
        {
            _properties.Add(pLeft, pRight);
        }

        return this;
    }

    /// <summary>
    ///     Generic Method to convert properties
    /// </summary>
    internal void ProcessProperties(THydraEquipment hydraObject, THydraEntity modelEntity)
    {
        foreach (var kv in _properties)
        {
            var leftValue = kv.Key.GetValue(hydraObject, null);
            var rightValue = kv.Value.GetValue(modelEntity, null);

            // A null source value is skipped, so the target keeps whatever value it already has.
            if (leftValue != null)
            {
                try
                {
                    // Any source type that implements the generic IEnumerable, apart from string,
                    // is treated as a collection, so an array or list source takes this path.
                    if (kv.Key.PropertyType.GetInterface(typeof(IEnumerable<>).FullName) != null &&
                        kv.Key.PropertyType != typeof(string))
                    {
                        var leftValues = (IEnumerable)leftValue;
                        if (!leftValue.Equals(rightValue))
                        {
                            var rightTarget = kv.Value.GetValue(modelEntity);
                            // The target collection is never replaced: its existing instance must
                            // be non-null and its declared type must expose public Clear and
                            // single-argument Add methods. It is emptied and then filled with the
                            // source elements in order.
                            kv.Value.PropertyType.GetMethod("Clear").Invoke(rightTarget, new object[0]);
                            foreach (var val in leftValues)
                            {
                                kv.Value.PropertyType.GetMethod("Add").Invoke(rightTarget, new[] { val });
                            }
                        }
                    }
                    else
                    {
                        // Scalars are only written when they differ by object.Equals, which also
                        // covers boxed value types.
                        if (!object.Equals(leftValue, rightValue))
                        {
                            kv.Value.SetValue(modelEntity, leftValue, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    _trace.TraceError(e.ToString());
                    throw;
                }
            }
        }
    }
}
