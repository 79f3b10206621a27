/*
 * Declares the generator's command-line options as public fields carrying Genghis parser
 * attributes. Program creates an instance, calls ParseAndContinue on the raw arguments, and then
 * reads these fields to configure code generation. Four string values are marked non-optional and
 * positional, while the two flags default to off and the two coded choices default to CS and V1.
 */
using System;
using Genghis;


namespace NiagaraDataServiceUtil
{
    [CommandLineParser.ParserUsage("Command-line utility to generate client proxy for ADO.NET Data Services with \r\n" +
        "support for generation of validation information", AllowArgumentFile = false, ShowCategories = true)]
    class GeneratorCommandLine: CommandLineParser
    {
        #region General
        [ValueUsage("URI to the Data Service Endpoint",Optional =false, MatchPosition=true, Category="General")]
        public string DSAddress;

        [ValueUsage("Path to the assembly with the original types", Optional = false, MatchPosition = true, Category = "General")]
        public string EntityAssembly;

        /// <summary>
        /// Program copies this flag into the generator's GenerateValidation setting.
        /// </summary>
        [FlagUsage("Should Generate Validation Code", Name="v", Category="CodeGen", AllowOnOff=false)]
        public bool GenerateValidationCode;

        /// <summary>
        /// Program copies this flag into the generator's UseDataServiceCollection setting.
        /// </summary>
        [FlagUsage("Should Generate Binding Code", Name = "b", Category = "CodeGen", AllowOnOff = false)]
        public bool GenerateBindingCode;
        #endregion

        public override string GetLogo()
        {
            string baseLogo = base.GetLogo();
            // Program prints this extended logo only after parsing has succeeded.
            return baseLogo + Environment.NewLine + "Portions Copyright © 2002-2007 The Genghis Group (http://www.genghisgroup.com/)."; 
        } 
    
        #region Output 
        [ValueUsage("Path to the file to create.", Optional=false, MatchPosition=true, Category="General")] 
        public string OutputPath = ""; 

        [ValueUsage("The Namespace for the generated code.", Optional=false, MatchPosition=true, Category="General")] 
        public string Namespace = ""; 

        /// <summary>
        /// Program compares this value exactly with "CS", and any other value produces VB code.
        /// </summary>
        [ValueUsage("Language to generate (CS or VB)", Name="l",LegalValues="(CS|VB)", Category="CodeGen")] 
        public string Language = "CS"; 

        /// <summary>
        /// Program compares this value exactly with "V1", and any other value selects V2 client
        /// code.
        /// </summary>
        [ValueUsage("Client Code to generate (V1 or V2)", Name="c", LegalValues="(V1|V2)", Category="CodeGen")] 
        public string Version = "V1";
        #endregion 
    } 
}
