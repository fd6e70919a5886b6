/*
 * Builds a MEF composition container over the loadable types of the assembly that holds
 * InstrumentFactory, and checks what the host would resolve from it. There must be exactly one
 * IInstrumentFactory export and one ISoftFrontPanel export, and each must be the plug-in's own
 * class. The IDocumentType and IEnvoyServiceFactory exports must be exactly the listed types.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.InstrumentFramework.Fgen.SourceModel;
using NationalInstruments.SoftFrontPanel.Design;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Shell;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Fgen.Tests
{
    public class RegistrationTests
    {
        // The host finds the plug-in's parts through their MEF exports, as InstrumentStudio's catalog does
        // (types that derive from WPF classes don't load on Linux and are left out of the catalog).
        [Fact]
        public void HostFindsTheInstrumentFactorySoftFrontPanelDocumentTypesAndEnvoyFactories()
        {
            Type[] types;
            try
            {
                types = typeof(InstrumentFactory).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // GetTypes throws when any type fails to load, and the exception's Types array
                // holds null in those places. Dropping the nulls keeps every type that did load,
                // so the catalog is built from those.
                types = e.Types.Where(type => type != null).ToArray();
            }

            using var container = new CompositionContainer(new TypeCatalog(types));

            // Assert.Single fails on zero exports as well as on several, so a missing or
            // duplicated export attribute is caught here.
            var factory = Assert.Single(container.GetExportedValues<IInstrumentFactory>());
            Assert.IsType<InstrumentFactory>(factory);
            Assert.IsType<Fgen.SourceModel.SoftFrontPanel>(Assert.Single(container.GetExportedValues<ISoftFrontPanel>()));
            // The container's export order isn't relied on. The actual types are sorted by name to
            // match the expected arrays, which are written in alphabetical order.
            Assert.Equal(new[] { typeof(TaskDocumentType), typeof(UnifiedTaskDocumentType) },
                container.GetExportedValues<IDocumentType>().Select(documentType => documentType.GetType()).OrderBy(type => type.Name));
            Assert.Equal(new[] { typeof(TaskInitializeEnvoyFactory), typeof(UnifiedTaskInitializeEnvoyFactory), typeof(UnifiedTaskProjectItemInfoFactory) },
                container.GetExportedValues<IEnvoyServiceFactory>().Select(envoyFactory => envoyFactory.GetType()).OrderBy(type => type.Name));
        }
    }
}
