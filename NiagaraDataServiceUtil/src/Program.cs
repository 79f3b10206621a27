/*
 * Runs the generator end to end. It parses the arguments, derives the metadata URI from the
 * service address, and opens an XML reader on that URI. It then loads the entity assembly from
 * disk and feeds both into ValidationDataServiceProxyGenerator, which writes to the output file.
 * Each failing stage prints a message and returns -1, and only a run with no generation errors
 * returns 0.
 */
using System;
using System.Linq;
using System.Data.Services.Client;
using System.Xml;
using System.Net;
using System.Reflection;
using System.IO;
using Niagara.Core;
using System.Threading;
using System.Globalization;
using System.Data.Services.Design;

namespace NiagaraDataServiceUtil
{
    class Program
    {
        static int Main(string[] args)
        {
            // See: http://msdn.microsoft.com/en-us/library/system.console.outputencoding.aspx 
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentUICulture.GetConsoleFallbackUICulture(); 
            int userCodePage = System.Console.OutputEncoding.CodePage; 

            // The UI culture falls back to plain English when the console's output code page
            // matches neither of the culture's OEM or ANSI pages nor the listed page.
            if (userCodePage != 65001 && 
                userCodePage != Thread.CurrentThread.CurrentUICulture.TextInfo.OEMCodePage && 
                userCodePage != Thread.CurrentThread.CurrentUICulture.TextInfo.ANSICodePage) 
            { 
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en"); 
            } 
            // End of Microsoft Workaround. 

            GeneratorCommandLine cl = new GeneratorCommandLine();
            // A false result ends the run with -1 before any network or file access takes place.
            if (!cl.ParseAndContinue(args))
            {
                return -1;
            }
            Console.WriteLine(cl.GetLogo());
            
            //Generete Ado .net data proxy
            string metadataSource = new DataServiceContext(new Uri(cl.DSAddress,UriKind.RelativeOrAbsolute)).GetMetadataUri().ToString();
            XmlReaderSettings settings = new XmlReaderSettings();
            XmlResolver xRes;
            // The resolver with the default network credentials is attached only when the derived
            // URI string is non-empty; otherwise the settings keep their default resolver.
            if (!String.IsNullOrEmpty(metadataSource))
            {
                
                xRes = new XmlUrlResolver();
                xRes.Credentials = CredentialCache.DefaultNetworkCredentials;
                settings.XmlResolver = xRes;
            }
            XmlReader metadataReader = null;
            try
            {
                // Any failure while opening the metadata source is reported by its message alone.
                metadataReader = XmlReader.Create(metadataSource, settings);
            }
            catch (Exception xmlErr)
            {
                Console.WriteLine("Failed to retrieve the metadata for the service: {0}",xmlErr.Message);
                return -1;
            }

            //Load user source assembly
            Assembly entityAssembly = null;
            string fullAssemblyPath;
            try
            {
                //Load(ed) assembly 
                fullAssemblyPath = Path.GetFullPath(cl.EntityAssembly);
                // LoadFile is given the full path, so a relative argument is first resolved
                // against the current directory.
                entityAssembly = Assembly.LoadFile(fullAssemblyPath);
            }
            catch (Exception fileEx )
            {
                Console.WriteLine("Failed to find the Entity Assembly: {0}", fileEx.Message);
                return -1;
            }

            //Create generator - validation code gen 
            StreamWriter fStream = null;
            try 
            { 
                // The writer is closed in the finally block, so all output reaches the file.
                fStream = new StreamWriter(cl.OutputPath); 
                // The loaded assembly reaches the generator only through
                // ReflectionAttributeMetadataProvider. By this point metadataReader is non-null,
                // because a failed creation has already returned.
                ValidationDataServiceProxyGenerator generator = new ValidationDataServiceProxyGenerator(metadataReader, fStream, cl.Namespace, new ReflectionAttributeMetadataProvider(entityAssembly));
                generator.DataServiceVersion = cl.Version == "V1" ? DataServiceCodeVersion.V1 : DataServiceCodeVersion.V2;
                generator.Language = (cl.Language == "CS" ? LanguageOption.GenerateCSharpCode : LanguageOption.GenerateVBCode);
                generator.UseDataServiceCollection = cl.GenerateBindingCode;
                generator.GenerateValidation = cl.GenerateValidationCode;

                // Every returned error is printed one per line before the count is checked. A
                // non-zero count returns -1 even though the output file has already been created.
                var errors = generator.GenerateCode();
                foreach (var err in errors) 
                { 
                    Console.WriteLine(err.Message); 
                } 
                // If there were errors, do not try to generate the client proxy... 
                if (errors.Count > 0) 
                {   
                    Console.WriteLine(String.Format("{0} errors occurred during code generation.", errors.Count)); 
                    return -1; 
                } 
                Console.WriteLine("Generation Complete...");
                return 0;

            }
            catch (Exception genEx)
            {
                // Exceptions from opening the output file or from generation are reported by their
                // message only.
                Console.WriteLine("Exception Thrown during code genereration:");
                Console.WriteLine(genEx.Message);
                return -1;
            }
            finally 
            { 
                // The metadata reader and the output writer are closed on every path through the
                // try block, including the returns.
                metadataReader.Close(); 
                // The null-conditional operator covers the case where the StreamWriter constructor
                // threw before fStream was assigned.
                fStream?.Close();
            } 
        }
    }
}
