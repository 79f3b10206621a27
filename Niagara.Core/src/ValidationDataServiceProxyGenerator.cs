using System.Data.Metadata.Edm;
using System.Data.Services.Design;
using System.IO;
using System.Xml;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;

namespace Niagara.Core
{
    /// <summary>
    /// Wraps EntityClassGenerator. When GenerateValidation is set and a metadata provider is given,
    /// it copies validation attributes onto generated entity properties and injects a
    /// ValidateProperty call at the start of every property setter.
    /// </summary>
    public class ValidationDataServiceProxyGenerator
    {
        private IAttributeMetadataProvider _metadataProvider;
        private TextWriter _outputWriter;
        private XmlReader _edmMetadata;
        private string _rootNamespace;
        
        private string _currentTypeName;
        private bool _ownsOutputWriter;
        
        private LanguageOption _language = default(LanguageOption);
        /// <summary>
        /// The language the client proxy code is generated in.
        /// </summary>
        public LanguageOption Language
        {
            get { return _language; }
            set { _language = value; }
        }

        private DataServiceCodeVersion _dataServiceVersion = default(DataServiceCodeVersion);
        /// <summary>
        /// The data service version the generated code targets.
        /// </summary>
        public DataServiceCodeVersion DataServiceVersion
        {
            get { return _dataServiceVersion; }
            set { _dataServiceVersion = value; }
        }

        private bool _useDataServiceCollection;
        /// <summary>
        /// Use DataServiceCollection and NotifyPropertyChanged when generating client proxy code?
        /// </summary>
        public bool UseDataServiceCollection
        {
            get { return _useDataServiceCollection; }
            set { _useDataServiceCollection = value; }
        }

        private bool _generateValidation;
        /// <summary>
        /// Generate validation code?
        /// </summary>
        public bool GenerateValidation
        {
            get { return _generateValidation; }
            set { _generateValidation = value; }
        }
              
        public ValidationDataServiceProxyGenerator(XmlReader edmMetadata, TextWriter outputWriter, string rootNamespace, IAttributeMetadataProvider metadataProvider)
        {
            _metadataProvider = metadataProvider;
            _outputWriter = outputWriter;
            _rootNamespace = rootNamespace;
            _edmMetadata = edmMetadata;
        }

        /// <summary>
        /// The StreamWriter created here is flushed and closed by GenerateCode.
        /// </summary>
        public ValidationDataServiceProxyGenerator(XmlReader edmMetadata, string outputFilename, string rootNamespace, IAttributeMetadataProvider metadataProvider) :
            this(edmMetadata, new StreamWriter(outputFilename), rootNamespace, metadataProvider)
        {
            _ownsOutputWriter = true;
        }
        public ValidationDataServiceProxyGenerator(XmlReader edmMetadata, string outputFilename, string rootNamespace) :
            this(edmMetadata, outputFilename, rootNamespace, null)
        {
        }
        public ValidationDataServiceProxyGenerator(XmlReader edmMetadata, TextWriter outputWriter, string rootNamespace) :
            this(edmMetadata, outputWriter, rootNamespace, null)
        {
        }

        /// <summary>
        /// Must run at most once per instance, because the XmlReader is consumed by the generation.
        /// Schema problems come back as the returned error list, not as exceptions.
        /// </summary>
        public IList<EdmSchemaError> GenerateCode()
        {
            EntityClassGenerator codeGen = new EntityClassGenerator(_language);

            // Both handlers depend on the generator raising a type event before the events for
            // that type's properties. _currentTypeName carries that state between the two events.
            codeGen.OnTypeGenerated += new EventHandler<TypeGeneratedEventArgs>(gen_OnTypeGenerated);
            codeGen.OnPropertyGenerated += new EventHandler<PropertyGeneratedEventArgs>(gen_OnPropertyGenerated);
            codeGen.UseDataServiceCollection = _useDataServiceCollection;
            codeGen.Version = _dataServiceVersion;
            IList<EdmSchemaError> result = codeGen.GenerateCode(_edmMetadata, _outputWriter, _rootNamespace);
            // Flushing is required so that buffered output reaches a file-backed writer even when
            // the writer is not disposed. A writer this class created is closed as well.
            _outputWriter.Flush();
            if (_ownsOutputWriter)
                _outputWriter.Close();
            return result;
        }

        private void gen_OnPropertyGenerated(object sender, PropertyGeneratedEventArgs e)
        {
            if(_generateValidation && _metadataProvider != null)
            {
                // Only plain EdmProperty members are handled, so navigation properties get neither
                // attributes nor a validation call. The property is also skipped when the owning
                // type name could not be resolved.
                if (_currentTypeName != null && e.PropertySource.BuiltInTypeKind == BuiltInTypeKind.EdmProperty)
                {
                    MetadataProperty nameProperty = e.PropertySource.MetadataProperties.Where(m => m.Name == "Name").FirstOrDefault();
                    if (nameProperty != null)
                    {
                        IEnumerable<Attribute> theAttributes = _metadataProvider.GetPropertyAttributes(_currentTypeName, nameProperty.Value as string);
                        foreach (Attribute theAttribute in theAttributes)
                        {
                            CodeAttributeDeclaration declaration = CreateAttributeDeclaration(theAttribute);
                            e.AdditionalAttributes.Add(declaration);
                        }
                    }
                    // The call is inserted at index 0 so that validation runs before any other set
                    // statements. A failing value therefore throws before it is stored. The
                    // property's Name metadata must be present here, because nameProperty.Value is
                    // read without a null check.
                    e.AdditionalSetStatements.Insert(0, new CodeExpressionStatement(
                        new CodeMethodInvokeExpression(new CodeMethodReferenceExpression(
                        new CodeThisReferenceExpression(), "ValidateProperty"),
                        new CodePrimitiveExpression(nameProperty.Value),
                        new CodeVariableReferenceExpression("value"))));
                }
            }
        }

        /// <summary>
        /// Records the fully qualified name of the entity type that the following property events
        /// belong to. Every entity type also gets the ValidateProperty method that the setters
        /// call. Any other type, such as a complex type, clears the name, because it gets no such
        /// method.
        /// </summary>
        private void gen_OnTypeGenerated(object sender, TypeGeneratedEventArgs e)
        {
            if(_generateValidation && _metadataProvider != null)
            {
                if (e.TypeSource.BuiltInTypeKind == BuiltInTypeKind.EntityType)
                {
                    MetadataProperty typeNameProperty = (from m in e.TypeSource.MetadataProperties
                                                         where m.Name == "Name"
                                                         select m).FirstOrDefault();

                    MetadataProperty namespaceProperty = (from m in e.TypeSource.MetadataProperties
                                                          where m.Name == "NamespaceName"
                                                          select m).FirstOrDefault();

                    if (typeNameProperty != null && namespaceProperty != null)
                    {
                        // Builds "Namespace.Name", e.g. "Shop.Model" and "Order" give
                        // "Shop.Model.Order". This is the form the metadata provider expects.
                        _currentTypeName = namespaceProperty.Value + "." + typeNameProperty.Value;
                    }
                    else
                    {
                        // Clearing the name stops attributes of the previous type from being
                        // applied to this type's properties.
                        _currentTypeName = null;
                    }

                    e.AdditionalMembers.Add(CreateValidationMethod());
                }
                else
                {
                    _currentTypeName = null;
                }
            }
        }


        /// <summary>
        /// Turns a live attribute instance into CodeDOM source that recreates it. The constructor
        /// arguments come from properties whose names match the constructor parameter names. Any
        /// other primitive, string or enum property that differs from a freshly built instance is
        /// emitted as a named argument.
        /// </summary>
        private static CodeAttributeDeclaration CreateAttributeDeclaration(object attribute)
        {
            string attrTypeName = attribute.GetType().FullName;
            if (attrTypeName.EndsWith("Attribute"))
            {
                // Drops the "Attribute" suffix, so that RequiredAttribute is emitted as
                // [Required]. The name stays namespace-qualified.
                attrTypeName = attrTypeName.Substring(0, attrTypeName.Length - "Attribute".Length);
            }

            if (!typeof(System.ComponentModel.DataAnnotations.ValidationAttribute).IsAssignableFrom(attribute.GetType()))
            {
                throw new ArgumentException("The attribute is not an ValidationAttribute derived class: " + attrTypeName);
            }

            Type attrType = attribute.GetType();
            PropertyInfo[] properties = attrType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            ConstructorInfo[] constructors = attrType.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
            if (constructors.Count() == 0)
            {
                throw new ArgumentException("The attribute type does not contain any public constructors");
            }

            //First create a dummy attribute instance so that we find out what the default values of all the properties are
            object dummyAttrInstance = null;

            // Establish the default constructor params and values by comparing the instatiated instance and a newly
            // created instance.  The properties that are not equal will need to be set
            List<CodeAttributeArgument> constructorParams = new List<CodeAttributeArgument>();

            // Constructors are tried from fewest parameters to most, so a later constructor that
            // can be satisfied overwrites the earlier choice. Each constructor's arguments are
            // gathered apart and kept only together with the instance that they built.
            foreach (ConstructorInfo constructorInfo in constructors.OrderBy(c => c.GetParameters().Count()))
            {
                ParameterInfo[] parameters = constructorInfo.GetParameters();
                // If we find a non-default constructor instantiate a new instance, otherwise keep
                // the default parameterless constructor.
                if (parameters.Count() == 0)
                {
                    dummyAttrInstance = Activator.CreateInstance(attrType);
                }
                else
                {
                    List<CodeAttributeArgument> candidateParams = new List<CodeAttributeArgument>();
                    object[] paramValues = new object[parameters.Count()];
                    int i = 0;

                    foreach (ParameterInfo parameter in parameters)
                    {
                        // Find the attribute property with the same name (case insensitive)
                        PropertyInfo propertyInfo = properties.FirstOrDefault(p => p.Name.ToLower() == parameter.Name.ToLower());
                        if (propertyInfo != null)
                        {
                            // Get the property value
                            object propValue = propertyInfo.GetValue(attribute, new object[] { });
                            // A null property value abandons this constructor, because its
                            // parameter list cannot be completed.
                            if (propValue == null)
                                break; // We can't instantiate with null values
                            paramValues[i++] = propValue;

                            Type propType = propValue.GetType();
                            // Only primitives, strings and enums can be written as attribute
                            // arguments. Any other parameter type stops generation with an
                            // exception.
                            if (propType.IsPrimitive || propType == typeof(string))
                            {
                                candidateParams.Add(new CodeAttributeArgument(new CodePrimitiveExpression(propValue)));
                            }
                            else if (propType.IsEnum)
                            {
                                candidateParams.Add(new CodeAttributeArgument(new CodeFieldReferenceExpression(
                                    new CodeTypeReferenceExpression(propValue.GetType()), Enum.GetName(propValue.GetType(), propValue))));
                            }
                            else
                            {
                                throw new ArgumentException("Cannot use non-primitive or non-enumeration attribute parameters.  Send issue to issues.example to get feature added.");
                            }
                           
                            // Once we've populated the paramater list with matching properties
                            // we instantiate the attribute and can do the comparisons
                            if (i >= parameters.Count())
                            {
                                // The instance is created only once every parameter has found a
                                // matching property. A constructor with an unmatched parameter
                                // never reaches this line.
                                dummyAttrInstance = Activator.CreateInstance(attrType, paramValues);
                                constructorParams = candidateParams;
                            }
                        }
                    }
                }
            }


            // If is still null after checking the constructors then we throw an exception #
            if (dummyAttrInstance == null)
                throw new ArgumentException("Could not find an appropriate constructor for attribute: " + attrTypeName);

            // Intantiate the declaration
            CodeAttributeDeclaration declaration = null;

            // With no constructor arguments, the attribute is emitted as a parameterless
            // declaration.
            if (constructorParams.Count == 0)
            {
                declaration = new CodeAttributeDeclaration(new CodeTypeReference(attrTypeName));
            }
            else
            {
                declaration = new CodeAttributeDeclaration(new CodeTypeReference(attrTypeName),
                    constructorParams.ToArray());
            }



            // Compare properties of the dummy instance with the Attribute instance and set any properties that are different
            foreach (PropertyInfo propertyInfo in attribute.GetType().GetProperties().Where(t => t.PropertyType.IsPrimitive || t.PropertyType == typeof(string) || t.PropertyType.IsEnum))
            {
                object propValue = propertyInfo.GetValue(attribute, null);
                object dummyAttrValue = propertyInfo.GetValue(dummyAttrInstance, null);
                // Values equal to the baseline instance's values are left out, so the emitted
                // attribute relies on its defaults and only differences are written.
                if (propValue != null && !propValue.Equals(dummyAttrValue))
                {
                    // Setting a property within the constructor is a little dirty.  For now, the Attribute Provider will
                    // have to have that responsibility.  I may just remove the ability for this to work with non-standard
                    // (i.e. parameterless) constructors altogether and ask for developers to submit issues as needed to
                    // get the particular attribute working.
                    if (propertyInfo.PropertyType.IsEnum)
                    {
                        declaration.Arguments.Add(new CodeAttributeArgument(propertyInfo.Name,
                            new CodeFieldReferenceExpression(
                                new CodeTypeReferenceExpression(propValue.GetType()), Enum.GetName(propValue.GetType(), propValue))));
                    }
                    else
                    {
                        declaration.Arguments.Add(new CodeAttributeArgument(propertyInfo.Name, new CodePrimitiveExpression(propValue)));
                    }
                }
            }
            return declaration;
        }

        // Create an instance using the first public constructor that can be satisfied from the attribute's properties
        private static object CreateDefaultInstance(object attribute)
        {
            // Check to see which constructor we should use to create the attribute
            Type attrType = attribute.GetType();
            PropertyInfo[] properties = attrType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            ConstructorInfo[] constructors = attrType.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
            if (constructors.Count() == 0)
            {
                throw new ArgumentException("The attribute type does not contain any public constructors");
            }

            foreach (ConstructorInfo constructorInfo in constructors)
            {
                ParameterInfo[] parameters = constructorInfo.GetParameters();
                // If we find a non-default constructor instantiate a new instance, otherwise keep
                // the default parameterless constructor.
                if (parameters.Count() == 0)
                {
                    return Activator.CreateInstance(attrType);
                }
                else
                {
                    object[] paramValues = new object[parameters.Count()];
                    int i = 0;

                    foreach (ParameterInfo parameter in parameters)
                    {
                        // Find the attribute property with the same name (case insensitive)
                        PropertyInfo propertyInfo = properties.FirstOrDefault(p => p.Name.ToLower() == parameter.Name.ToLower());

                        // Get the property value
                        object propValue = propertyInfo.GetValue(attribute, new object[] { });
                        paramValues[i++] = propValue;

                        // Once we've populated the paramater list with matching properties
                        // we instantiate the attribute and can do the comparisons
                        if (i >= parameters.Count())
                        {
                            return Activator.CreateInstance(attrType, paramValues);
                        }
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Emits a protected ValidateProperty(propertyName, value) method. It builds a
        /// ValidationContext on the entity, sets MemberName, and calls Validator.ValidateProperty,
        /// which throws ValidationException when the value breaks an attribute rule on that
        /// property.
        /// </summary>
        private static CodeMemberMethod CreateValidationMethod()
        {
            CodeMemberMethod method = new CodeMemberMethod { Name = "ValidateProperty", Attributes = MemberAttributes.Family };

            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "propertyName"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "value"));

            CodeVariableDeclarationStatement ctxDeclaration = new CodeVariableDeclarationStatement(
                "System.ComponentModel.DataAnnotations.ValidationContext", "ctx", new CodeObjectCreateExpression("System.ComponentModel.DataAnnotations.ValidationContext", new CodeThisReferenceExpression(), new CodePrimitiveExpression(), new CodePrimitiveExpression()));

            CodeAssignStatement ctxAssign = new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression("ctx"), "MemberName"), new CodeVariableReferenceExpression("propertyName"));

            CodeMethodInvokeExpression validateInvoke = new CodeMethodInvokeExpression(
                new CodeMethodReferenceExpression(
                    new CodeTypeReferenceExpression("System.ComponentModel.DataAnnotations.Validator"), "ValidateProperty"),
                    new CodeVariableReferenceExpression("value"),
                    new CodeVariableReferenceExpression("ctx"));

            method.Statements.Add(ctxDeclaration);
            method.Statements.Add(ctxAssign);
            method.Statements.Add(validateInvoke);

            return method;
        }

    }



    /// <summary>
    /// Used to provide extended metadata for a Entity Property or Entity Type
    /// </summary>
    public interface IAttributeMetadataProvider
    {
        /// <summary>
        /// Retrieve metadata attributes for the given Type Name
        /// </summary>
        /// <param name="typeName">Namespace qualified type name</param>
        /// <returns></returns>
        IEnumerable<Attribute> GetTypeAttributes(string typeName);

        /// <summary>
        /// Retrieve metadata attributes for a Type Property
        /// </summary>
        /// <param name="typeName">Namespace qualified type name</param>
        /// <param name="propertyName">Name of the type's property</param>
        /// <returns></returns>
        IEnumerable<Attribute> GetPropertyAttributes(string typeName, string propertyName);
    }
}
