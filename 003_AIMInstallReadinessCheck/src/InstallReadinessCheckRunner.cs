using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;

namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// Compiles a readiness check from the C# source that a product listing carries, runs it with the
    /// check's string resources and runs its fix where the check offers one.
    /// </summary>
    public class InstallReadinessCheckRunner
    {
        private readonly string _source;
        private readonly Hashtable _stringResources;
        private IInstallReadinessCheck _check;
        private InstallReadinessCheckResult _lastResult = InstallReadinessCheckResult.None;

        private InstallReadinessCheckRunner(string source, Hashtable stringResources)
        {
            _source = source;
            _stringResources = stringResources ?? new Hashtable();
        }

        public static InstallReadinessCheckRunner FromString(string source, Hashtable stringResources)
        {
            return new InstallReadinessCheckRunner(source, stringResources);
        }

        /// <summary>A warning fix is offered when the check can fix its warning and last reported one.</summary>
        public bool HasWarningFix
        {
            get { return _check is IInstallReadinessFixableWarningCheck && _lastResult == InstallReadinessCheckResult.Warning; }
        }

        /// <summary>A critical fix is offered when the check can fix itself and last failed critically.</summary>
        public bool HasCriticalFix
        {
            get { return _check is IInstallReadinessFixableWarningCheck && _lastResult == InstallReadinessCheckResult.CriticalCheckFailed; }
        }

        /// <summary>Compiles the source; the first public class implementing IInstallReadinessCheck becomes the check.</summary>
        public void CompileSource()
        {
            var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
            parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", "System.Management.dll", typeof(IInstallReadinessCheck).Assembly.Location });
            CompilerResults results;
            using (var provider = new CSharpCodeProvider())
            {
                results = provider.CompileAssemblyFromSource(parameters, _source);
            }
            if (results.Errors.HasErrors)
            {
                throw new InstallReadinessCheckException("The install readiness check does not compile: " +
                    string.Join("; ", results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString())));
            }
            Type checkType = results.CompiledAssembly.GetExportedTypes().FirstOrDefault(t => typeof(IInstallReadinessCheck).IsAssignableFrom(t) && !t.IsAbstract);
            if (checkType == null)
            {
                throw new InstallReadinessCheckException("The install readiness check source holds no class implementing IInstallReadinessCheck.");
            }
            _check = (IInstallReadinessCheck)Activator.CreateInstance(checkType);
        }

        /// <summary>
        /// Runs the compiled check for the products to install. A failure is critical: it blocks the installation.
        /// With <paramref name="applyCriticalFixes"/> a critical failure that the check can fix is fixed and checked again.
        /// </summary>
        public InstallReadinessCheckData RunCheck(List<Guid> productGuids, bool applyCriticalFixes)
        {
            Run(productGuids);
            if (applyCriticalFixes && HasCriticalFix)
            {
                RunCriticalFix();
                Run(productGuids);
            }
            var strings = new InstallReadinessCheckStrings
            {
                Requirement = ExtractStringFromResources("Requirement", null),
                Recommended = ExtractStringFromResources("Recommended", null),
                RequirementNotMet = ExtractStringFromResources("RequirementNotMet", null),
                RecommendedNotMet = ExtractStringFromResources("RecommendedNotMet", null),
                Result = ExtractStringFromResources("Result", null)
            };
            return new InstallReadinessCheckData(_lastResult, strings) { Runner = this };
        }

        private void Run(List<Guid> productGuids)
        {
            if (_check == null)
            {
                throw new InstallReadinessCheckException("The install readiness check has not been compiled.");
            }
            try
            {
                _lastResult = _check.RunInstallReadinessCheck(_stringResources, productGuids);
            }
            catch (Exception ex)
            {
                throw new InstallReadinessCheckException("The install readiness check failed to run: " + ex.Message, ex);
            }
            if (_lastResult == InstallReadinessCheckResult.Failure)
            {
                _lastResult = InstallReadinessCheckResult.CriticalCheckFailed;
            }
        }

        public void RunWarningFix()
        {
            RunFix();
        }

        public void RunCriticalFix()
        {
            RunFix();
        }

        private void RunFix()
        {
            InstallReadinessFixResult result;
            try
            {
                result = ((IInstallReadinessFixableWarningCheck)_check).RunInstallReadinessWarningFix(_stringResources);
            }
            catch (Exception ex)
            {
                throw new InstallReadinessCheckException("The install readiness fix failed to run: " + ex.Message, ex);
            }
            if (result == InstallReadinessFixResult.Failure)
            {
                throw new InstallReadinessCheckException("The install readiness fix did not remedy the condition.");
            }
        }

        /// <summary>The string the check's resources hold under <paramref name="key"/>, or an empty string.</summary>
        public string ExtractStringFromResources(string key, string checkName)
        {
            return _stringResources[key] as string ?? string.Empty;
        }
    }
}
