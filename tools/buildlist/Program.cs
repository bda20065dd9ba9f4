// buildlist: the largest set of the library's files that compiles as one assembly: it drops every file
// with an error, compiles again, until none is left; the dropped files are the "not yet built" list.
// usage: buildlist --out removed.txt [--errors first-errors.tsv] [--ref x.dll ...] PATH...
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
var paths = new List<string>(); var refs = new List<string>(); string outFile = null; string errFile = null;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--out") outFile = args[++i];
    else if (args[i] == "--errors") errFile = args[++i];
    else if (args[i] == "--ref") refs.Add(args[++i]);
    else paths.Add(args[i]);
}
// The package folder comes from the NUGET_PACKAGES environment variable when it is set, otherwise
// from .nuget/packages under the user profile.
var nuget = Environment.GetEnvironmentVariable("NUGET_PACKAGES") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
// Of the installed reference-assembly package versions, the one sorting last as a string is used,
// e.g. 1.0.3 over 1.0.0.
var refDir = Directory.GetDirectories(Path.Combine(nuget, "microsoft.netframework.referenceassemblies.net48")).OrderBy(d => d).Select(d => Path.Combine(d, "build", ".NETFramework", "v4.8")).Last();
var keep = new[] { "mscorlib", "System", "System.Core", "System.Drawing", "System.Windows.Forms", "System.Design", "System.Management", "System.Numerics", "System.Xml", "System.Data", "System.Drawing.Design", "System.IO.Compression", "System.Runtime.Serialization", "Microsoft.CSharp", "System.Security", "System.Xml.Linq", "Microsoft.VisualBasic" };
// References are the listed framework assemblies plus every facade DLL and each --ref file.
var metadata = keep.Select(k => Path.Combine(refDir, k + ".dll")).Concat(Directory.GetFiles(Path.Combine(refDir, "Facades"), "*.dll"))
    .Concat(refs).Select(f => (MetadataReference)MetadataReference.CreateFromFile(f)).ToList();
// Directory arguments are searched recursively for .cs files, while file arguments are taken as
// they are; paths containing /obj/ or /bin/ (forward slashes only) are skipped.
var files = paths.SelectMany(p => Directory.Exists(p) ? Directory.EnumerateFiles(p, "*.cs", SearchOption.AllDirectories) : new[] { p })
    .Where(f => !f.Contains("/obj/") && !f.Contains("/bin/")).Distinct().OrderBy(f => f, StringComparer.Ordinal).ToList();
var parse = new CSharpParseOptions(LanguageVersion.Latest, preprocessorSymbols: new[] { "TRACE", "NETFRAMEWORK", "NET48" });
// Each file is parsed once, and the trees are reused in every round because only the set
// membership changes.
var trees = files.ToDictionary(f => f, f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), parse, f));
var options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true);
var inSet = new HashSet<string>(files); var removed = new List<string>();
var firstErrors = new List<string>();
// This ends only when no error points into a source file, and each round removes at least one
// file, so it finishes. Errors without a location never remove a file.
for (int round = 0; ; round++)
{
    var errors = CSharpCompilation.Create("norvoTia", inSet.OrderBy(f => f).Select(f => trees[f]), metadata, options).GetDiagnostics()
        .Where(d => d.Severity == DiagnosticSeverity.Error).ToList();
    // Only round 0 errors are kept, as tab-separated id, file:line (1-based, or "-"), message.
    if (round == 0) firstErrors = errors.Select(d => $"{d.Id}\t{(d.Location.IsInSource ? d.Location.SourceTree.FilePath + ":" + (d.Location.GetLineSpan().StartLinePosition.Line + 1) : "-")}\t{d.GetMessage()}").ToList();
    var bad = errors.Where(d => d.Location.IsInSource).Select(d => d.Location.SourceTree.FilePath).Distinct().ToList();
    var global = errors.Count(d => !d.Location.IsInSource);
    Console.WriteLine($"round {round}: {inSet.Count} files, {errors.Count} errors in {bad.Count} files ({global} without location)");
    if (bad.Count == 0) break;
    // Files that compiled only with a dropped file fail and drop in later rounds; e.g. A errs in
    // round 0, then B, which uses A, errs in round 1.
    foreach (var b in bad) { inSet.Remove(b); removed.Add(b); }
}
if (outFile != null) File.WriteAllLines(outFile, removed.OrderBy(f => f, StringComparer.Ordinal));
if (errFile != null) File.WriteAllLines(errFile, firstErrors);
Console.WriteLine($"compiles: {inSet.Count} of {files.Count}");
// The exit code is 0 whatever was removed.
return 0;
