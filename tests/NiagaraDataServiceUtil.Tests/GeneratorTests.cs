using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.CSharp;
using Niagara.Core;
using Xunit;

namespace NiagaraDataServiceUtil.Tests
{
    /// <summary>
    /// Starts the stand-in XBoxGames data service on a free local port, in this process.
    /// </summary>
    public class ServiceFixture
    {
        public readonly string Root;

        public ServiceFixture()
        {
            // Port 0 makes the system pick a free port. The probe is stopped again so the
            // service's HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = string.Format("http://localhost:{0}/XBoxGames.svc/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            // The service's Main loops forever, so it runs on a background thread, which does not
            // keep the test process alive.
            new Thread(() => GeneratorTests.RunMain("XBoxGamesService", Root)) { IsBackground = true }.Start();
            // Polls every 100 ms until the service answers. Failures at tries 0 to 49 are caught,
            // but the failure at tries 50 propagates, so the fixture fails after about 5 seconds
            // of waiting.
            for (int tries = 0; ; tries++)
            {
                try { new WebClient().DownloadString(Root + "$metadata"); return; }
                catch (WebException) when (tries < 50) { Thread.Sleep(100); }
            }
        }
    }

    public class GeneratorTests : IClassFixture<ServiceFixture>
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string EntityAssembly = Path.Combine(Bin, "XBoxGames.Data.dll");
        private readonly string _root;
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test writes its own output
        /// file.
        /// </summary>
        private readonly string _output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".out");
        private string _console;

        public GeneratorTests(ServiceFixture service) { _root = service.Root; }

        /// <summary>
        /// The string array is wrapped in an object array because Main takes it as its single
        /// parameter. An exception thrown by Main arrives wrapped in a TargetInvocationException.
        /// </summary>
        internal static object RunMain(string assembly, params string[] args)
        {
            return Assembly.Load(assembly).EntryPoint.Invoke(null, new object[] { args });
        }

        /// <summary>
        /// Console.Out is restored in the finally block even if the tool throws, and the captured
        /// text is kept in _console for the assertions. The cast requires the tool's Main to return
        /// int.
        /// </summary>
        private int Run(params string[] args)
        {
            var console = new StringWriter();
            TextWriter previous = Console.Out;
            Console.SetOut(console);
            try { return (int)RunMain("NiagaraDataServiceUtil", args); }
            finally { Console.SetOut(previous); _console = console.ToString(); }
        }

        private int Generate(params string[] options)
        {
            // The positional arguments come in this order: service root, entity assembly, output
            // file and namespace XBoxClient, followed by the options.
            return Run(new[] { _root, EntityAssembly, _output, "XBoxClient" }.Concat(options).ToArray());
        }

        private Assembly Compile()
        {
            // These references cover what the generated code uses: the data service client types
            // and the DataAnnotations validation attributes.
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Data.Services.Client.dll", "System.ComponentModel.DataAnnotations.dll" }) { GenerateInMemory = true };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, File.ReadAllText(_output));
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            return results.CompiledAssembly;
        }

        private static void AssertRejected(Type type, string property, object value)
        {
            // A setter invoked by reflection wraps its exception, so the inner exception shows
            // that the generated setter itself rejected the value.
            var e = Assert.Throws<TargetInvocationException>(() => type.GetProperty(property).SetValue(Activator.CreateInstance(type), value));
            Assert.IsType<ValidationException>(e.InnerException);
        }

        private static bool HasValidationAttribute(Type type)
        {
            return type.GetProperties().Any(p => p.GetCustomAttributes(typeof(ValidationAttribute), false).Any());
        }

        [Fact]
        public void WithValidationTheClientCarriesTheEntityAttributes()
        {
            // With /v, a 101-character Name and a Price of 2000 must be rejected, while "Halo"
            // must pass. Genre and Rating must get no validation attributes.
            Assert.Equal(0, Generate("/v"));
            Assembly client = Compile();
            Type game = client.GetType("XBoxClient.Game");
            AssertRejected(game, "Name", new string('x', 101));
            AssertRejected(game, "Price", 2000m);
            game.GetProperty("Name").SetValue(Activator.CreateInstance(game), "Halo");
            Assert.False(HasValidationAttribute(client.GetType("XBoxClient.Genre")));
            Assert.False(HasValidationAttribute(client.GetType("XBoxClient.Rating")));
            Assert.NotNull(client.GetType("XBoxClient.XBoxGamesEntities").GetMethod("AddToGames"));
        }

        [Fact]
        public void WithoutValidationTheClientHasNone()
        {
            // Generating into the same file a second time, without /v, checks that the output is
            // replaced and that no validation call is left in it.
            Assert.Equal(0, Generate("/v"));
            Assert.Equal(0, Generate());
            Assert.DoesNotContain("ValidateProperty", File.ReadAllText(_output));
            Assert.False(HasValidationAttribute(Compile().GetType("XBoxClient.Game")));
        }

        [Fact]
        public void AnAttributeKeepsTheArgumentsOfTheConstructorThatBuiltIt()
        {
            // Uses the Game class below as the entity assembly, so its DataType(EmailAddress) must
            // come out with its enum constructor argument and still compile.
            Assert.Equal(0, Run(_root, typeof(XBoxGamesModel.Game).Assembly.Location, _output, "XBoxClient", "/v"));
            Assert.Contains("DataType(System.ComponentModel.DataAnnotations.DataType.EmailAddress)", File.ReadAllText(_output));
            Compile();
        }

        [Fact]
        public void VisualBasicIsGenerated()
        {
            // Compile only handles C#, so the Visual Basic output is checked as text.
            Assert.Equal(0, Generate("/l:VB", "/v"));
            string code = File.ReadAllText(_output);
            Assert.Contains("Partial Public Class Game", code);
            Assert.Contains("Me.ValidateProperty(\"Name\", value)", code);
        }

        [Fact]
        public void BindingCodeWithVersion2()
        {
            Assert.Equal(0, Generate("/b", "/c:V2"));
            Assembly client = Compile();
            Assert.Contains(typeof(System.ComponentModel.INotifyPropertyChanged), client.GetType("XBoxClient.Game").GetInterfaces());
            // DataServiceCollection`1 is the reflection name of the generic type with one type
            // argument.
            Assert.Equal("DataServiceCollection`1", client.GetType("XBoxClient.Genre").GetProperty("Games").PropertyType.Name);
        }

        [Fact]
        public void BindingCodeWithVersion1IsAnError()
        {
            Assert.Equal(-1, Generate("/b", "/c:V1"));
            Assert.Contains("DataServiceCollection needs data service code version V2", _console);
        }

        [Fact]
        public void BadArgumentsStopBeforeAnyOutput()
        {
            // Without the fourth positional argument, Namespace is reported as missing. /l:XX
            // fails the option's legal values. Neither run may create the output file.
            Assert.Equal(-1, Run(_root, EntityAssembly, _output));
            Assert.Contains("Missing required value: Namespace", _console);
            Assert.Equal(-1, Generate("/l:XX"));
            Assert.Contains("Illegal value for l: XX", _console);
            Assert.False(File.Exists(_output));
        }

        [Fact]
        public void AMissingEntityAssemblyIsReported()
        {
            Assert.Equal(-1, Run(_root, Path.Combine(Bin, "Missing.dll"), _output, "XBoxClient"));
            Assert.Contains("Failed to find the Entity Assembly", _console);
        }

        [Fact]
        public void AnUnknownTypeOrPropertyHasNoAttributes()
        {
            var provider = new ReflectionAttributeMetadataProvider(Assembly.LoadFile(EntityAssembly));
            // Both lookups must return empty attribute lists rather than throw, while Game.Name
            // has attributes.
            Assert.Empty(provider.GetPropertyAttributes("XBoxGamesModel.Console", "Name"));
            Assert.Empty(provider.GetPropertyAttributes("XBoxGamesModel.Game", "Rating"));
            Assert.NotEmpty(provider.GetPropertyAttributes("XBoxGamesModel.Game", "Name"));
        }
    }
}

namespace XBoxGamesModel
{
    /// <summary>
    /// An entity class of the model, in an entity assembly of its own: DataTypeAttribute's last
    /// constructor (customDataType) can't be completed from this instance.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// The test at 551 expects this constructor argument to appear in the generated client.
        /// </summary>
        [DataType(DataType.EmailAddress)]
        public string Description { get; set; }
    }
}
