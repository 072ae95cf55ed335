using System;
using System.Collections;
using System.Collections.Generic;
using AIM_InstallReadinessCheck;
using Xunit;

namespace Alvovio.Tests.ReadinessCheck
{
    public class InstallReadinessCheckRunnerTests
    {
        private const string PassingCheck = @"
using System; using System.Collections; using System.Collections.Generic; using AIM_InstallReadinessCheck;
public class DiskCheck : IInstallReadinessCheck
{
    public InstallReadinessCheckResult RunInstallReadinessCheck(Hashtable strings, IList<Guid> products)
    {
        strings[""Result""] = ""Checked "" + products.Count + "" products"";
        return InstallReadinessCheckResult.Okay;
    }
}";

        // Warns until its fix has run once; a "critical" resource makes it fail instead of warn.
        private const string FixableCheck = @"
using System; using System.Collections; using System.Collections.Generic; using AIM_InstallReadinessCheck;
public class ServiceCheck : IInstallReadinessFixableWarningCheck
{
    bool _fixed;
    public InstallReadinessCheckResult RunInstallReadinessCheck(Hashtable strings, IList<Guid> products)
    {
        if (_fixed) return InstallReadinessCheckResult.Okay;
        return strings.ContainsKey(""critical"") ? InstallReadinessCheckResult.Failure : InstallReadinessCheckResult.Warning;
    }
    public InstallReadinessFixResult RunInstallReadinessWarningFix(Hashtable strings)
    {
        _fixed = true;
        strings[""Result""] = ""Service started"";
        return InstallReadinessFixResult.Success;
    }
}";

        private static InstallReadinessCheckRunner Compiled(string source, Hashtable resources)
        {
            var runner = InstallReadinessCheckRunner.FromString(source, resources);
            runner.CompileSource();
            return runner;
        }

        [Fact]
        public void CheckCompiledFromSourcePasses()
        {
            var resources = new Hashtable { { "Requirement", "Enough disk space" } };
            var data = Compiled(PassingCheck, resources).RunCheck(new List<Guid> { Guid.NewGuid(), Guid.NewGuid() }, false);

            Assert.Equal(InstallReadinessCheckResult.Okay, data.Result);
            Assert.Equal("Checked 2 products", data.Strings.Result);
            Assert.Equal("Enough disk space", data.ShortDisplayString);
        }

        [Fact]
        public void WarningCheckOffersItsFixAndRunsIt()
        {
            var runner = Compiled(FixableCheck, new Hashtable());
            var data = runner.RunCheck(new List<Guid>(), false);
            Assert.Equal(InstallReadinessCheckResult.WARN, data.Result);
            Assert.True(runner.HasWarningFix);
            Assert.False(runner.HasCriticalFix);

            runner.RunWarningFix();

            Assert.Equal(InstallReadinessCheckResult.Okay, runner.RunCheck(new List<Guid>(), false).Result);
            Assert.False(runner.HasWarningFix);
        }

        [Fact]
        public void FailureIsCriticalAndFixedOnlyWhenFixesApplyAutomatically()
        {
            var resources = new Hashtable { { "critical", "" } };
            Assert.Equal(InstallReadinessCheckResult.CriticalCheckFailed, Compiled(FixableCheck, resources).RunCheck(new List<Guid>(), false).Result);

            var fixedData = Compiled(FixableCheck, resources).RunCheck(new List<Guid>(), true);
            Assert.Equal(InstallReadinessCheckResult.Okay, fixedData.Result);
            Assert.Equal("Service started", fixedData.Strings.Result);
        }

        [Fact]
        public void SourceThatDoesNotCompileEndsInTheRunnersException()
        {
            var runner = InstallReadinessCheckRunner.FromString("public class Broken : IInstallReadinessCheck {", new Hashtable());

            var ex = Assert.Throws<InstallReadinessCheckException>(() => runner.CompileSource());
            Assert.Contains("does not compile", ex.Message);
            Assert.Throws<InstallReadinessCheckException>(() => runner.RunCheck(new List<Guid>(), false));
        }
    }
}
