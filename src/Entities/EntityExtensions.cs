/*
 * Fills in the names of embedded entity instances from the LocalizableDisplayNameAttribute on the
 * properties that reference them, walking the whole object graph by reflection. Each object is
 * handled in three passes over its data-member properties: entity-reference properties, then plain
 * nested objects, then collections. Each pass recurses into what it finds with the same
 * replaceExistingName flag, so a name deep in the graph is set the same way as one at the top.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    ///     Regroups methods used to modify information of object entities
    /// </summary>
    internal static class EntityExtensions
    {
        /// <summary>
        ///     Recursively updates the Name property of the entity and its children regarding on the values in its
        ///     <see cref="LocalizableDisplayNameAttribute"/> attribute property.
        /// </summary>
        /// <param name="instance">Destination instance to be processed</param>
        /// <param name="replaceExistingName">Set to <c>true</c> to forcely replace embedded object names with the embedded <see cref="LocalizableDisplayNameAttribute"/> value</param>
        public static void FillEmbeddedEntities(this object instance,
            bool replaceExistingName)
        {
            // Only data-member properties are walked, so non-serialized properties and anything
            // under them are never renamed.
            List<PropertyInfo> properties = ReflectionTools.GetProperties(instance.GetType())
                .Where(p => p.IsDataMember()).ToList();

            foreach (PropertyInfo entityReferenceProperty in properties.Where(p => ReflectionTools.IsReference(p.PropertyType)))
            {
                // This explicit cast assumes that every property type ReflectionTools.IsReference
                // accepts implements IEntityReference. Any other value would throw
                // InvalidCastException.
                IEntityReference embeddedEntity = (IEntityReference) entityReferenceProperty.GetValue(instance, null);

                if (embeddedEntity != null)
                {
                    // Only embedded references that have an instance are named and descended into.
                    // Other references are left untouched.
                    if (embeddedEntity.IsEmbedded && embeddedEntity.Instance != null)
                    {
                        // A name is filled only when it is blank, unless replaceExistingName is
                        // true. For example, "Pump A" stays when the flag is false and is
                        // overwritten when it is true.
                        if (string.IsNullOrWhiteSpace(embeddedEntity.Instance.Name) || replaceExistingName)
                        {
                            LocalizableDisplayNameAttribute localizableDisplayNameAttribute =
                                entityReferenceProperty
                                    .GetCustomAttribute<
                                        LocalizableDisplayNameAttribute>(true);

                            // A missing attribute or a blank display name never clears a name, and
                            // an equal name is not reassigned.
                            if ((localizableDisplayNameAttribute != null)
                                && !string.IsNullOrWhiteSpace(localizableDisplayNameAttribute.LocalizableDisplayName)
                                && (embeddedEntity.Instance.Name !=
                                    localizableDisplayNameAttribute.LocalizableDisplayName))
                            {
                                embeddedEntity.Instance.Name = localizableDisplayNameAttribute.LocalizableDisplayName;
                            }
                        }

                        // Recursion runs even when the name was kept, so nested embedded entities
                        // are still visited.
                        FillEmbeddedEntities(embeddedEntity.Instance, replaceExistingName);
                    }
                }
            }

            // Nested plain objects are anything that is not primitive, not an EntityBase, not a
            // collection and not a reference. The other kinds are either covered by the other
            // passes or not descended into at all.
            foreach (PropertyInfo subobjectProperty in properties.Where(p => !p.PropertyType.IsPrimitive)
                .Where(p => !typeof(EntityBase).IsAssignableFrom(p.PropertyType))
                .Where(p => !ReflectionTools.IsCollection(p.PropertyType))
                .Where(p => !ReflectionTools.IsEntityCollection(p.PropertyType))
                .Where(p => !ReflectionTools.IsReference(p.PropertyType)))
            {
                object subObject = subobjectProperty.GetValue(instance, null);
                if (subObject != null)
                {
                    FillEmbeddedEntities(subObject, replaceExistingName);
                }
            }

            // Collection properties are cast to ICollection. A null or empty collection is
            // skipped.
            foreach (PropertyInfo collectionProperty in properties.Where(p => ReflectionTools.IsCollection(p.PropertyType)))
            {
                ICollection collection =
                    (ICollection) collectionProperty.GetValue(instance, null);
                if (collection != null && collection.Count > 0)
                {
                    foreach (object elementInstance in collection)
                    {
                        // Null and primitive elements are skipped. Any other element, including an
                        // entity, is walked like a top-level object.
                        if ((elementInstance != null) && !elementInstance.GetType().IsPrimitive)
                        {
                            FillEmbeddedEntities(elementInstance, replaceExistingName);
                        }
                    }
                }
            }
        }
    }
}
