/*
 * Resolves assembly load requests by serving assemblies, and their debug symbols where present,
 * that are stored as deflate-compressed manifest resources in the executing assembly. Attach hooks
 * ResolveAssembly onto the current AppDomain's AssemblyResolve event once. For each request,
 * ResolveAssembly first checks a cache of names that failed before. It then reuses an
 * already-loaded assembly with the same simple name and culture. Otherwise it turns the requested
 * name into a lookup key, finds the resource name in the static tables, decompresses the resource
 * into memory and loads it from bytes. Failed names are recorded under a lock, and retargetable
 * names get one more attempt through the normal loader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{
    [ExcludeFromCodeCoverage]
    static class AssemblyLoader
    {
        /// <summary>
        /// Guards every read and write of nullCache, since AssemblyResolve can be raised on several
        /// threads.
        /// </summary>
        static object nullCacheLock = new object();

        /// <summary>
        /// Full requested names that matched no embedded resource. A repeat request for such a name
        /// returns null without searching again.
        /// </summary>
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        /// <summary>
        /// Both tables map a lower-case lookup key to a manifest resource name. The key is the
        /// simple assembly name, prefixed with the culture name for satellite resource assemblies,
        /// for example "en.handycontrol.resources".
        /// </summary>
        static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        /// <summary>
        /// Only the assemblies listed here have symbols. For any other assembly,
        /// ReadFromEmbeddedResources loads the code bytes alone.
        /// </summary>
        static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        /// <summary>
        /// Fills both tables before the first resolve. Each key has the same form that
        /// GetAssemblyResourceName produces, so the two must stay in step.
        /// </summary>
        static AssemblyLoader()
        {
            assemblyNames.Add("ca-es.handycontrol.resources", "costura.ca-es.handycontrol.resources.dll.compressed");
            assemblyNames.Add("camoryui", "costura.camoryui.dll.compressed");
            assemblyNames.Add("commandline", "costura.commandline.dll.compressed");
            assemblyNames.Add("commonservicelocator", "costura.commonservicelocator.dll.compressed");
            assemblyNames.Add("costura", "costura.costura.dll.compressed");
            symbolNames.Add("costura", "costura.costura.pdb.compressed");
            assemblyNames.Add("dryioc", "costura.dryioc.dll.compressed");
            assemblyNames.Add("en.handycontrol.resources", "costura.en.handycontrol.resources.dll.compressed");
            assemblyNames.Add("fa.handycontrol.resources", "costura.fa.handycontrol.resources.dll.compressed");
            assemblyNames.Add("fr.handycontrol.resources", "costura.fr.handycontrol.resources.dll.compressed");
            assemblyNames.Add("galasoft.mvvmlight", "costura.galasoft.mvvmlight.dll.compressed");
            assemblyNames.Add("galasoft.mvvmlight.extras", "costura.galasoft.mvvmlight.extras.dll.compressed");
            symbolNames.Add("galasoft.mvvmlight.extras", "costura.galasoft.mvvmlight.extras.pdb.compressed");
            symbolNames.Add("galasoft.mvvmlight", "costura.galasoft.mvvmlight.pdb.compressed");
            assemblyNames.Add("galasoft.mvvmlight.platform", "costura.galasoft.mvvmlight.platform.dll.compressed");
            symbolNames.Add("galasoft.mvvmlight.platform", "costura.galasoft.mvvmlight.platform.pdb.compressed");
            assemblyNames.Add("handycontrol", "costura.handycontrol.dll.compressed");
            assemblyNames.Add("ko-kr.handycontrol.resources", "costura.ko-kr.handycontrol.resources.dll.compressed");
            assemblyNames.Add("microsoft.web.webview2.core", "costura.microsoft.web.webview2.core.dll.compressed");
            assemblyNames.Add("microsoft.web.webview2.winforms", "costura.microsoft.web.webview2.winforms.dll.compressed");
            assemblyNames.Add("microsoft.web.webview2.wpf", "costura.microsoft.web.webview2.wpf.dll.compressed");
            assemblyNames.Add("microsoft.win32.registry", "costura.microsoft.win32.registry.dll.compressed");
            assemblyNames.Add("namedpipeserverstream.netframeworkversion", "costura.namedpipeserverstream.netframeworkversion.dll.compressed");
            assemblyNames.Add("torlavex.analysis", "costura.torlavex.analysis.dll.compressed");
            assemblyNames.Add("torlavex.appbase.account", "costura.torlavex.appbase.account.dll.compressed");
            assemblyNames.Add("torlavex.appbase.data", "costura.torlavex.appbase.data.dll.compressed");
            assemblyNames.Add("torlavex.appbase", "costura.torlavex.appbase.dll.compressed");
            assemblyNames.Add("torlavex.appbase.pay", "costura.torlavex.appbase.pay.dll.compressed");
            assemblyNames.Add("torlavex.appplugs", "costura.torlavex.appplugs.dll.compressed");
            assemblyNames.Add("torlavex.common", "costura.torlavex.common.dll.compressed");
            assemblyNames.Add("torlavex.config", "costura.torlavex.config.dll.compressed");
            symbolNames.Add("torlavex.config", "costura.torlavex.config.pdb.compressed");
            assemblyNames.Add("torlavex.models", "costura.torlavex.models.dll.compressed");
            assemblyNames.Add("torlavex.server", "costura.torlavex.server.dll.compressed");
            assemblyNames.Add("torlavex.ui", "costura.torlavex.ui.dll.compressed");
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.compressed");
            assemblyNames.Add("npservice", "costura.npservice.dll.compressed");
            assemblyNames.Add("pictureviewer.tool", "costura.pictureviewer.tool.dll.compressed");
            symbolNames.Add("pictureviewer.tool", "costura.pictureviewer.tool.pdb.compressed");
            assemblyNames.Add("pl.handycontrol.resources", "costura.pl.handycontrol.resources.dll.compressed");
            assemblyNames.Add("pt-br.handycontrol.resources", "costura.pt-br.handycontrol.resources.dll.compressed");
            assemblyNames.Add("qrcoder", "costura.qrcoder.dll.compressed");
            assemblyNames.Add("ru.handycontrol.resources", "costura.ru.handycontrol.resources.dll.compressed");
            assemblyNames.Add("system.codedom", "costura.system.codedom.dll.compressed");
            assemblyNames.Add("system.configuration.configurationmanager", "costura.system.configuration.configurationmanager.dll.compressed");
            assemblyNames.Add("system.security.accesscontrol", "costura.system.security.accesscontrol.dll.compressed");
            assemblyNames.Add("system.security.principal.windows", "costura.system.security.principal.windows.dll.compressed");
            assemblyNames.Add("system.valuetuple", "costura.system.valuetuple.dll.compressed");
            assemblyNames.Add("system.windows.interactivity", "costura.system.windows.interactivity.dll.compressed");
            assemblyNames.Add("tr.handycontrol.resources", "costura.tr.handycontrol.resources.dll.compressed");
        }

        /// <summary>
        /// A null culture and the invariant culture both map to "", so neutral assemblies compare
        /// equal here.
        /// </summary>
        static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return string.Empty;
            }
            return culture.Name;
        }

        /// <summary>
        /// Looks for an assembly already in the domain with the same simple name and culture,
        /// compared without regard to case. Version and public key are not compared, and the first
        /// match in load order is returned.
        /// </summary>
        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var loadedAssemblies = currentDomain.GetAssemblies();

            foreach (var assembly in loadedAssemblies)
            {
                var assemblyName = assembly.GetName();
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }
            return null;
        }

        /// <summary>
        /// For a neutral request the key is just the lower-cased simple name. For example,
        /// "HandyControl.resources" with culture "en" becomes "en.handycontrol.resources".
        /// </summary>
        static string GetAssemblyResourceName(AssemblyName requestedAssemblyName)
        {
            var name = requestedAssemblyName.Name.ToLowerInvariant();

            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                name = (CultureToString(requestedAssemblyName.CultureInfo) + "." + name).ToLowerInvariant();
            }
            return name;
        }


        /// <summary>
        /// Copies in 81920-byte chunks until Read returns 0, which marks the end of the source.
        /// </summary>
        static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// A name ending in ".compressed" is inflated completely into a MemoryStream, so the
        /// resource and deflate streams can be disposed while the returned copy stays usable.
        /// </summary>
        static Stream LoadStream(string fullName)
        {
            var thisAssembly = Assembly.GetExecutingAssembly();

            if (fullName.EndsWith(".compressed"))
            {
                using (Stream stream = thisAssembly.GetManifestResourceStream(fullName))

                using (var deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(deflateStream, memStream);
                    // Rewinds the copy to position 0 so that the caller reads from its start
                    // rather than from the end of what was written.
                    memStream.Position =0;
                    return memStream;
                }
            }
            return thisAssembly.GetManifestResourceStream(fullName);
        }

        /// <summary>
        /// Returns null when the key has no entry in the given table. Callers use this to tell that
        /// nothing is embedded for the name.
        /// </summary>
        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;

            if (resourceNames.TryGetValue(name, out resourceName))

            {
                return LoadStream(resourceName);
            }
            return null;
        }

        /// <summary>
        /// Sizes the buffer from stream.Length and reads it in one call, which depends on the
        /// stream being a seekable in-memory copy such as the one LoadStream returns.
        /// </summary>
        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// Returns null when no assembly resource matches, so ResolveAssembly can record a miss.
        /// When a symbol resource exists, the symbols are loaded together with the code through
        /// Assembly.Load(byte[], byte[]).
        /// </summary>
        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var assemblyResourceName = GetAssemblyResourceName(requestedAssemblyName);
            byte[] assemblyData;
            
            using (var stream = LoadStream(assemblyNames, assemblyResourceName))
            {
                if (stream == null)
                {
                    return null;
                }
                assemblyData = ReadStream(stream);
            }
            
            using (var stream = LoadStream(symbolNames, assemblyResourceName))
            {
                if (stream != null)
                {
                    var symbolsData = ReadStream(stream);
                    return Assembly.Load(assemblyData, symbolsData);
                }
            }
            return Assembly.Load(assemblyData);
        }

        /// <summary>
        /// The cache key is the full requested name including version and culture, so different
        /// versions of one assembly are cached separately. The lock is held only around the cache
        /// access, not while the assembly is loaded.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            var name = e.Name;
            var requestedAssemblyName = new AssemblyName(name);

            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(name))
                {
                    return null;
                }
            }

            // Reusing a loaded assembly stops the same embedded bytes from being loaded into the
            // domain a second time.
            var existing = ReadExistingAssembly(requestedAssemblyName);
            if (existing != null)
            {
                return existing;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    // The miss is recorded before the retargetable attempt, so a later request for
                    // the same name returns null at once whatever that attempt did.
                    nullCache[name] = true;
                }

                if ((requestedAssemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    // This is needed to load retargetable assemblies
                    // See http://blogs.msdn.com/b/suzcook/archive/2003/05/29/57143.aspx
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        /// <summary>
        /// 0 until the first Attach call and 1 afterwards. Interlocked.Exchange lets only one
        /// caller pass, even across threads.
        /// </summary>
        static int isAttached;

        /// <summary>
        /// Only the first call has any effect, so a first call with subscribe set to false means
        /// later calls never subscribe.
        /// </summary>
        public static void Attach(bool subscribe)
        {
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            if (subscribe)
            {
                AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            }
        }
    }
}
