// Stand-in for the Genghis command-line parser, which no package registry here serves: only
// what NiagaraDataServiceUtil uses. It fills the public fields of the derived class from the
// arguments, as their usage attributes describe them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Genghis
{
    public abstract class CommandLineParser
    {
        [AttributeUsage(AttributeTargets.Class)]
        public class ParserUsageAttribute : Attribute
        {
            public ParserUsageAttribute(string description) { Description = description; }
            public string Description { get; }
            public bool AllowArgumentFile { get; set; }
            public bool ShowCategories { get; set; }
        }

        /// <summary>
        /// What values and flags share: the description, the name on the command line (the
        /// field's name unless set) and the category the usage groups it under.
        /// </summary>
        public abstract class UsageAttribute : Attribute
        {
            protected UsageAttribute(string description) { Description = description; }
            public string Description { get; }
            public string Name { get; set; }
            public string Category { get; set; }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class ValueUsageAttribute : UsageAttribute
        {
            public ValueUsageAttribute(string description) : base(description) { }
            public bool Optional { get; set; } = true;
            public bool MatchPosition { get; set; }
            public string LegalValues { get; set; }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class FlagUsageAttribute : UsageAttribute
        {
            public FlagUsageAttribute(string description) : base(description) { }
            public bool AllowOnOff { get; set; }
        }

        private class Option
        {
            public FieldInfo Field;
            public UsageAttribute Usage;
            public string Name => Usage.Name ?? Field.Name;
            public ValueUsageAttribute Value => Usage as ValueUsageAttribute;
        }

        /// <summary>
        /// Bare arguments fill the MatchPosition values in the order their fields are declared;
        /// /name:value (or -name:value) sets a value, /name a flag (/name+ or /name- where
        /// AllowOnOff). On an error or /? it prints the usage and returns false.
        /// </summary>
        public bool ParseAndContinue(string[] args)
        {
            List<Option> options = Options();
            var given = new HashSet<Option>();
            string error = null;
            foreach (string arg in args)
            {
                Match option = Regex.Match(arg, @"^[/-](\?|\w+)(?::(.*)|([+-]))?$", RegexOptions.Singleline);
                if (option.Success && option.Groups[1].Value == "?")
                {
                    error = "";
                }
                else if (option.Success)
                {
                    Option named = options.FirstOrDefault(o => string.Equals(o.Name, option.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                    if (named == null)
                        error = "Unknown option: " + arg;
                    else if (named.Value != null)
                        error = option.Groups[2].Success ? SetValue(named, option.Groups[2].Value, given) : "Option needs a value: " + arg;
                    else if (option.Groups[2].Success || (option.Groups[3].Success && !((FlagUsageAttribute)named.Usage).AllowOnOff))
                        error = "Option takes no value: " + arg;
                    else
                        named.Field.SetValue(this, option.Groups[3].Value != "-");
                }
                else
                {
                    Option next = options.FirstOrDefault(o => o.Value != null && o.Value.MatchPosition && !given.Contains(o));
                    error = next == null ? "Unexpected argument: " + arg : SetValue(next, arg, given);
                }
                if (error != null)
                    break;
            }
            Option missing = options.FirstOrDefault(o => o.Value != null && !o.Value.Optional && !given.Contains(o));
            if (error == null && missing != null)
                error = "Missing required value: " + missing.Name;
            if (error == null)
                return true;
            if (error.Length > 0)
                Console.WriteLine(error);
            Console.WriteLine(GetUsage(options));
            return false;
        }

        public virtual string GetLogo()
        {
            AssemblyName program = (Assembly.GetEntryAssembly() ?? GetType().Assembly).GetName();
            return program.Name + " version " + program.Version;
        }

        private List<Option> Options()
        {
            return GetType().GetFields()
                .Select(f => new Option { Field = f, Usage = (UsageAttribute)f.GetCustomAttributes(typeof(UsageAttribute), true).FirstOrDefault() })
                .Where(o => o.Usage != null).OrderBy(o => o.Field.MetadataToken).ToList();
        }

        private string SetValue(Option option, string value, HashSet<Option> given)
        {
            string legal = option.Value.LegalValues;
            if (legal != null && !Regex.IsMatch(value, "^(?:" + legal + ")$"))
                return string.Format("Illegal value for {0}: {1} (legal: {2})", option.Name, value, legal);
            option.Field.SetValue(this, value);
            given.Add(option);
            return null;
        }

        private string GetUsage(List<Option> options)
        {
            var parser = (ParserUsageAttribute)GetType().GetCustomAttributes(typeof(ParserUsageAttribute), true).FirstOrDefault();
            var usage = new StringBuilder(parser?.Description).AppendLine();
            foreach (var category in options.GroupBy(o => parser != null && parser.ShowCategories ? o.Usage.Category : null))
            {
                if (category.Key != null)
                    usage.AppendLine().AppendLine(category.Key + ":");
                foreach (Option o in category)
                {
                    string syntax = o.Value == null ? "/" + o.Name : o.Value.MatchPosition ? "<" + o.Name + ">" : "/" + o.Name + ":<value>";
                    usage.AppendLine(string.Format("  {0,-20} {1}{2}", syntax, o.Usage.Description, o.Value != null && !o.Value.Optional ? " (required)" : ""));
                }
            }
            return usage.ToString();
        }
    }
}
