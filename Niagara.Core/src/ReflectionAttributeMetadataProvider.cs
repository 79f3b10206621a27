/*
 * Resolves a type name against one assembly and returns the validation attributes declared on one
 * of its properties, reading from the MetadataType class instead when the type names one.
 * Type-level lookups always return an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Niagara.Core
{
    /// <summary>
    /// Attribute metadata provider for testing purposes only - should not be used in normal production releases
    /// </summary>
    public class ReflectionAttributeMetadataProvider : IAttributeMetadataProvider
    {
        private Assembly _reflectedAssembly;

        public ReflectionAttributeMetadataProvider(Assembly reflectedAssembly)
        {
            _reflectedAssembly = reflectedAssembly;
        }

        #region IAttributeMetadataProvider implementation

        public IEnumerable<Attribute> GetPropertyAttributes(string typeName, string propertyName)
        {
            Type entityType = Type.GetType($"{typeName}, {_reflectedAssembly.FullName}");
            if (entityType == null)
            {
                // Keeps the text after the last dot, so "Shop.Order" becomes "Order". Because the
                // namespace is dropped, the first type with that simple name wins.
                string simpleTypeName = typeName.LastIndexOf('.') > -1 ? typeName.Substring(typeName.LastIndexOf('.')+1) : typeName;
                entityType = _reflectedAssembly.GetTypes().Where(t => t.Name == simpleTypeName).FirstOrDefault();
            }
            
            if (entityType != null)
            {
                object metaTypeAttribute = entityType.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.MetadataTypeAttribute), true).FirstOrDefault();
                if(metaTypeAttribute != null)
                {
                    // From here on, properties are looked up on the metadata class, not on the
                    // entity type.
                    entityType = ((System.ComponentModel.DataAnnotations.MetadataTypeAttribute)metaTypeAttribute).MetadataClassType;
                }

                PropertyInfo property = entityType.GetProperty(propertyName);
                if(property != null)
                {
                    // Keeps only attributes declared directly on this property whose type derives
                    // from ValidationAttribute.
                    return property.GetCustomAttributes(false).Cast<Attribute>().Where(a => a.GetType().IsSubclassOf(typeof(System.ComponentModel.DataAnnotations.ValidationAttribute)));
                }
            }

            // An unresolved type or property yields an empty sequence, not null.
            return new Attribute[] { };
        }

        public IEnumerable<Attribute> GetTypeAttributes(string typeName)
        {
            return new Attribute[] { };
        }

        #endregion

    }
}
