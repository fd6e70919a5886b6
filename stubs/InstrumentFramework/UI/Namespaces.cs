// Stand-in for NI InstrumentStudio's framework (UI side): only what the Fgen plug-in calls.
// The plug-in imports these namespaces without using a type of them here; each holds one internal type so that it exists.

namespace NationalInstruments.Application { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.UI.Common { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.Controls.Numerics { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.Shell.SettingsPanel { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.Shell.CustomizedSettingsPanel { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.Shell.MeasurementSetupSupport { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.InstrumentFramework.Document.Controls { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.InstrumentFramework.Plugin { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.InstrumentFramework.Plugins.Attributes.ViewModels { internal static class UiNamespaceAnchor { } }

namespace NationalInstruments.InstrumentFramework.Waveform.Data { internal static class UiNamespaceAnchor { } }
