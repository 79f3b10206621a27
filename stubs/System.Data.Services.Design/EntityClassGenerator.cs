// Stand-in for the .NET Framework's System.Data.Services.Design assembly, which Mono does not
// have: only what Niagara.Core and NiagaraDataServiceUtil use. EntityClassGenerator reads a data
// service's metadata document and writes its client classes through CodeDOM. The metadata items it
// hands to the events are Mono's own System.Data.Entity types, made through their internal
// constructors because Mono cannot load a conceptual schema.
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace System.Data.Services.Design
{
    public enum LanguageOption { GenerateCSharpCode, GenerateVBCode }

    public enum DataServiceCodeVersion { V1, V2 }

    public sealed class TypeGeneratedEventArgs : EventArgs
    {
        public TypeGeneratedEventArgs(GlobalItem typeSource) { TypeSource = typeSource; }
        public GlobalItem TypeSource { get; }
        public List<CodeTypeMember> AdditionalMembers { get; } = new List<CodeTypeMember>();
    }

    public sealed class PropertyGeneratedEventArgs : EventArgs
    {
        public PropertyGeneratedEventArgs(EdmMember propertySource) { PropertySource = propertySource; }
        public EdmMember PropertySource { get; }
        public List<CodeAttributeDeclaration> AdditionalAttributes { get; } = new List<CodeAttributeDeclaration>();
        public List<CodeStatement> AdditionalSetStatements { get; } = new List<CodeStatement>();
    }

    public class EntityClassGenerator
    {
        private const string ClientNamespace = "System.Data.Services.Client.";
        private readonly LanguageOption _language;

        public EntityClassGenerator(LanguageOption languageOption) { _language = languageOption; }

        public bool UseDataServiceCollection { get; set; }
        public DataServiceCodeVersion Version { get; set; }
        public event EventHandler<TypeGeneratedEventArgs> OnTypeGenerated;
        public event EventHandler<PropertyGeneratedEventArgs> OnPropertyGenerated;

        /// <summary>
        /// Writes a context class per entity container and a class per entity type into the
        /// namespace namespacePrefix. Problems of the document come back as errors, and then
        /// nothing is written.
        /// </summary>
        public IList<EdmSchemaError> GenerateCode(XmlReader sourceReader, TextWriter targetWriter, string namespacePrefix)
        {
            var errors = new List<EdmSchemaError>();
            if (UseDataServiceCollection && Version == DataServiceCodeVersion.V1)
            {
                errors.Add(Error("DataServiceCollection needs data service code version V2 or later."));
                return errors;
            }
            XElement[] schemas;
            try
            {
                XElement root = XDocument.Load(sourceReader).Root;
                schemas = root.Name.LocalName != "Edmx" ? new XElement[0] : Children(Children(new[] { root }, "DataServices"), "Schema").ToArray();
            }
            catch (XmlException e)
            {
                errors.Add(Error(e.Message));
                return errors;
            }
            if (schemas.Length == 0)
                errors.Add(Error("The document is not a data service metadata document (edmx:Edmx/edmx:DataServices/Schema)."));

            var code = new CodeNamespace(namespacePrefix);
            // Only EntityContainer and EntityType elements become classes in this stub. The .NET
            // Framework generator also writes classes for complex types, and it adds factory
            // methods and OnChanging/OnChanged partial methods to entity classes.
            foreach (XElement container in Children(schemas, "EntityContainer"))
                code.Types.Add(ContainerClass(container));
            foreach (XElement entity in Children(schemas, "EntityType"))
                code.Types.Add(EntityClass(entity, schemas, errors));
            if (errors.Count == 0)
            {
                var unit = new CodeCompileUnit();
                unit.Namespaces.Add(code);
                CodeDomProvider.CreateProvider(_language == LanguageOption.GenerateVBCode ? "VisualBasic" : "CSharp")
                    .GenerateCodeFromCompileUnit(unit, targetWriter, new CodeGeneratorOptions());
            }
            return errors;
        }

        private static CodeTypeDeclaration ContainerClass(XElement container)
        {
            var type = new CodeTypeDeclaration((string)container.Attribute("Name")) { IsPartial = true };
            type.BaseTypes.Add(ClientNamespace + "DataServiceContext");
            var constructor = new CodeConstructor { Attributes = MemberAttributes.Public };
            constructor.Parameters.Add(new CodeParameterDeclarationExpression(typeof(Uri), "serviceRoot"));
            constructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("serviceRoot"));
            type.Members.Add(constructor);
            foreach (XElement set in Children(new[] { container }, "EntitySet"))
            {
                string name = (string)set.Attribute("Name");
                var entity = new CodeTypeReference(LocalName((string)set.Attribute("EntityType")));
                var query = new CodeMemberProperty { Name = name, Attributes = MemberAttributes.Public | MemberAttributes.Final, Type = new CodeTypeReference(ClientNamespace + "DataServiceQuery", entity) };
                query.GetStatements.Add(new CodeMethodReturnStatement(new CodeMethodInvokeExpression(
                    new CodeMethodReferenceExpression(new CodeBaseReferenceExpression(), "CreateQuery", entity), new CodePrimitiveExpression(name))));
                var add = new CodeMemberMethod { Name = "AddTo" + name, Attributes = MemberAttributes.Public | MemberAttributes.Final };
                add.Parameters.Add(new CodeParameterDeclarationExpression(entity, "entity"));
                add.Statements.Add(new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), "AddObject",
                    new CodePrimitiveExpression(name), new CodeArgumentReferenceExpression("entity")));
                type.Members.Add(query);
                type.Members.Add(add);
            }
            return type;
        }

        private CodeTypeDeclaration EntityClass(XElement entity, XElement[] schemas, List<EdmSchemaError> errors)
        {
            string name = (string)entity.Attribute("Name");
            string schemaNamespace = (string)entity.Parent.Attribute("Namespace");
            var type = new CodeTypeDeclaration(name) { IsPartial = true };
            type.CustomAttributes.Add(new CodeAttributeDeclaration("System.Data.Services.Common.DataServiceKey",
                Children(Children(new[] { entity }, "Key"), "PropertyRef").Select(k => new CodeAttributeArgument(new CodePrimitiveExpression((string)k.Attribute("Name")))).ToArray()));
            var typeEvent = new TypeGeneratedEventArgs(New<EntityType>(name, schemaNamespace, DataSpace.CSpace));
            OnTypeGenerated?.Invoke(this, typeEvent);
            if (UseDataServiceCollection)
                AddPropertyChanged(type);

            foreach (XElement property in Children(new[] { entity }, "Property"))
            {
                string propertyName = (string)property.Attribute("Name"), edmType = (string)property.Attribute("Type");
                PrimitiveTypeKind kind;
                if (!Enum.TryParse(edmType.StartsWith("Edm.") ? edmType.Substring(4) : edmType, out kind))
                {
                    errors.Add(Error(string.Format("The property {0}.{1} has the unknown type {2}.", name, propertyName, edmType)));
                    continue;
                }
                PrimitiveType primitive = PrimitiveType.GetEdmPrimitiveType(kind);
                Type clrType = primitive.ClrEquivalentType;
                if (clrType.IsValueType && (string)property.Attribute("Nullable") != "false")
                    clrType = typeof(Nullable<>).MakeGenericType(clrType);
                AddProperty(type, propertyName, new CodeTypeReference(clrType), null,
                    New<EdmProperty>(propertyName, TypeUsage.CreateDefaultTypeUsage(primitive)));
            }
            foreach (XElement navigation in Children(new[] { entity }, "NavigationProperty"))
            {
                string propertyName = (string)navigation.Attribute("Name");
                string association = LocalName((string)navigation.Attribute("Relationship"));
                XElement end = Children(Children(schemas, "Association").Where(a => (string)a.Attribute("Name") == association), "End")
                    .First(e => (string)e.Attribute("Role") == (string)navigation.Attribute("ToRole"));
                string target = LocalName((string)end.Attribute("Type"));
                CodeTypeReference propertyType = new CodeTypeReference(target);
                CodeExpression initial = null;
                if ((string)end.Attribute("Multiplicity") == "*")
                {
                    if (UseDataServiceCollection)
                    {
                        propertyType = new CodeTypeReference(ClientNamespace + "DataServiceCollection", propertyType);
                        initial = new CodeObjectCreateExpression(propertyType, new CodePrimitiveExpression(null),
                            new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(ClientNamespace + "TrackingMode"), "None"));
                    }
                    else
                    {
                        propertyType = new CodeTypeReference("System.Collections.ObjectModel.Collection", propertyType);
                        initial = new CodeObjectCreateExpression(propertyType);
                    }
                }
                EntityType targetType = New<EntityType>(target, schemaNamespace, DataSpace.CSpace);
                AddProperty(type, propertyName, propertyType, initial,
                    New<NavigationProperty>(propertyName, TypeUsage.CreateDefaultTypeUsage(targetType)));
            }
            type.Members.AddRange(typeEvent.AdditionalMembers.ToArray());
            return type;
        }

        /// <summary>
        /// A field and a property over it. The setter runs the event's AdditionalSetStatements
        /// before it stores the value, and then raises PropertyChanged where binding is on.
        /// </summary>
        private void AddProperty(CodeTypeDeclaration type, string name, CodeTypeReference propertyType, CodeExpression initial, EdmMember source)
        {
            var propertyEvent = new PropertyGeneratedEventArgs(source);
            OnPropertyGenerated?.Invoke(this, propertyEvent);
            var field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "_" + name);
            type.Members.Add(new CodeMemberField(propertyType, field.FieldName) { InitExpression = initial });
            var property = new CodeMemberProperty { Name = name, Type = propertyType, Attributes = MemberAttributes.Public | MemberAttributes.Final };
            property.CustomAttributes.AddRange(propertyEvent.AdditionalAttributes.ToArray());
            property.GetStatements.Add(new CodeMethodReturnStatement(field));
            property.SetStatements.AddRange(propertyEvent.AdditionalSetStatements.ToArray());
            property.SetStatements.Add(new CodeAssignStatement(field, new CodePropertySetValueReferenceExpression()));
            if (UseDataServiceCollection)
                property.SetStatements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "OnPropertyChanged", new CodePrimitiveExpression(name)));
            type.Members.Add(property);
        }

        private static void AddPropertyChanged(CodeTypeDeclaration type)
        {
            type.BaseTypes.Add(typeof(INotifyPropertyChanged));
            var changed = new CodeMemberEvent { Name = "PropertyChanged", Type = new CodeTypeReference(typeof(PropertyChangedEventHandler)), Attributes = MemberAttributes.Public | MemberAttributes.Final };
            changed.ImplementationTypes.Add(typeof(INotifyPropertyChanged));
            var raise = new CodeMemberMethod { Name = "OnPropertyChanged", Attributes = MemberAttributes.Family };
            raise.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "property"));
            var handler = new CodeEventReferenceExpression(new CodeThisReferenceExpression(), "PropertyChanged");
            raise.Statements.Add(new CodeConditionStatement(
                new CodeBinaryOperatorExpression(handler, CodeBinaryOperatorType.IdentityInequality, new CodePrimitiveExpression(null)),
                new CodeExpressionStatement(new CodeDelegateInvokeExpression(handler, new CodeThisReferenceExpression(),
                    new CodeObjectCreateExpression(typeof(PropertyChangedEventArgs), new CodeArgumentReferenceExpression("property"))))));
            type.Members.Add(changed);
            type.Members.Add(raise);
        }

        private static IEnumerable<XElement> Children(IEnumerable<XElement> parents, string localName)
        {
            return parents.Elements().Where(e => e.Name.LocalName == localName);
        }

        private static string LocalName(string qualifiedName)
        {
            return qualifiedName.Substring(qualifiedName.LastIndexOf('.') + 1);
        }

        private static EdmSchemaError Error(string message)
        {
            return New<EdmSchemaError>(message, 0, EdmSchemaErrorSeverity.Error);
        }

        private static T New<T>(params object[] args)
        {
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }
    }
}
