// Stand-in for the host's CEScripting library (namespace CEScripting): the scripting solution is a
// folder on disk holding <SolutionFolder>/<folder>/<class>.cs, compiled with Roslyn.
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace CEScripting
{
    public static class Scripting
    {
        public static string SolutionFolder { get; set; }

        public static Guid ProjectId { get; set; }

        static string[] Documents()
        {
            return Directory.Exists(SolutionFolder) ? Directory.GetFiles(SolutionFolder, "*.cs", SearchOption.AllDirectories) : new string[0];
        }

        static string DocumentPath(string folderName, string className)
        {
            return Path.Combine(SolutionFolder, folderName, className + ".cs");
        }

        /// <summary>Compiles every document of the solution into an assembly named after the project id, and loads it.</summary>
        public static Task<Assembly> GetCompilationAssembly(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                var trees = Documents().Select(p => CSharpSyntaxTree.ParseText(File.ReadAllText(p), path: p, cancellationToken: ct));
                var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator).Select(p => MetadataReference.CreateFromFile(p));
                var compilation = CSharpCompilation.Create("Scripting_" + ProjectId, trees, references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
                using (MemoryStream ms = new MemoryStream())
                {
                    var result = compilation.Emit(ms, cancellationToken: ct);
                    if (!result.Success)
                        throw new Exception("Scripting solution failed to compile:" + Environment.NewLine + string.Join(Environment.NewLine, result.Diagnostics.Where(p => p.Severity == DiagnosticSeverity.Error)));
                    return Assembly.Load(ms.ToArray());
                }
            }, ct);
        }

        public static bool ClassNameExists(string className)
        {
            return Documents().Any(p => Path.GetFileNameWithoutExtension(p).Equals(className, StringComparison.OrdinalIgnoreCase));
        }

        public static string DocumentLoadAndGetText(string className, string folderName)
        {
            string path = DocumentPath(folderName, className);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// Writes the document unless one of that name exists; with newName the first free name of
        /// className + 1, 2, ... is taken, and the class is renamed in the text to match.
        /// </summary>
        public static string AddDocument(string folderName, string className, string text, bool newName)
        {
            string name = className;
            for (int i = 1; ClassNameExists(name); i++)
            {
                if (!newName)
                    return name;
                name = className + i;
            }
            if (name != className)
                text = Regex.Replace(text, @"\b" + Regex.Escape(className) + @"\b", name);
            OverwriteDocument(folderName, name, text);
            return name;
        }

        public static void OverwriteDocument(string folderName, string className, string text)
        {
            Directory.CreateDirectory(Path.Combine(SolutionFolder, folderName));
            File.WriteAllText(DocumentPath(folderName, className), text);
        }
    }
}
