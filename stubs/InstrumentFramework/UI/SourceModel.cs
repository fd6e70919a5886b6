// Stand-in for NI InstrumentStudio's framework (UI side): only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace NationalInstruments.InstrumentFramework
{
    [Flags]
    public enum ViewType { StatusPanel = 1 }
}

namespace NationalInstruments.InstrumentFramework.Plugins
{
    public enum PanelPresentation { Default }

    public enum ExpansionSupportType { PerHardware }

    // Exports an instrument factory with how InstrumentStudio lists it; Options are the unnamed flags, in order.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportInstrumentFactoryAttribute : ExportAttribute
    {
        public ExportInstrumentFactoryAttribute(string unlocalizedInstrumentName, Type resourceType, string nameResourceKey, string descriptionResourceKey, string categoryResourceKey,
            Type imagesType, string smallImage, string largeImage, bool option8, bool option9, double relativeImportance, PanelPresentation panelPresentation,
            ExpansionSupportType expansionSupportType, bool option13, bool option14)
            : base(typeof(IInstrumentFactory))
        {
            UnlocalizedInstrumentName = unlocalizedInstrumentName;
            ResourceType = resourceType;
            NameResourceKey = nameResourceKey;
            DescriptionResourceKey = descriptionResourceKey;
            CategoryResourceKey = categoryResourceKey;
            ImagesType = imagesType;
            SmallImage = smallImage;
            LargeImage = largeImage;
            RelativeImportance = relativeImportance;
            PanelPresentation = panelPresentation;
            ExpansionSupportType = expansionSupportType;
            Options = new[] { option8, option9, option13, option14 };
        }

        public string UnlocalizedInstrumentName { get; }
        public Type ResourceType { get; }
        public string NameResourceKey { get; }
        public string DescriptionResourceKey { get; }
        public string CategoryResourceKey { get; }
        public Type ImagesType { get; }
        public string SmallImage { get; }
        public string LargeImage { get; }
        public double RelativeImportance { get; }
        public PanelPresentation PanelPresentation { get; }
        public ExpansionSupportType ExpansionSupportType { get; }
        public IReadOnlyList<bool> Options { get; }
    }
}

namespace NationalInstruments.Shell
{
    public enum UserAddableState { NoRestrictions }

    public enum CodeReadiness { Release }

    // A document type InstrumentStudio can create.
    public interface IDocumentType
    {
    }

    // Exports a document type; Arguments holds every constructor argument, in order.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportDocumentTypeAttribute : ExportAttribute
    {
        public ExportDocumentTypeAttribute(Type resourceType, string modelDefinitionType, string nameResourceKey, string smallImageUri, string largeImageUri, string nineGridImageUri,
            bool option6, UserAddableState userAddableState, bool option8, double relativeImportance, bool option10, string smallPaletteImageUri, string largePaletteImageUri,
            bool option13, CodeReadiness codeReadiness, string option15, bool option16, CodeReadiness paletteCodeReadiness)
            : base(typeof(IDocumentType))
        {
            ResourceType = resourceType;
            ModelDefinitionType = modelDefinitionType;
            NameResourceKey = nameResourceKey;
            SmallImageUri = smallImageUri;
            LargeImageUri = largeImageUri;
            UserAddableState = userAddableState;
            RelativeImportance = relativeImportance;
            CodeReadiness = codeReadiness;
            Arguments = new object[]
            {
                resourceType, modelDefinitionType, nameResourceKey, smallImageUri, largeImageUri, nineGridImageUri, option6, userAddableState, option8, relativeImportance,
                option10, smallPaletteImageUri, largePaletteImageUri, option13, codeReadiness, option15, option16, paletteCodeReadiness
            };
        }

        public Type ResourceType { get; }
        public string ModelDefinitionType { get; }
        public string NameResourceKey { get; }
        public string SmallImageUri { get; }
        public string LargeImageUri { get; }
        public UserAddableState UserAddableState { get; }
        public double RelativeImportance { get; }
        public CodeReadiness CodeReadiness { get; }
        public IReadOnlyList<object> Arguments { get; }
    }

    // Exports a document type saved as a file; Arguments holds every constructor argument, in order.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportDocumentAndFileTypeAttribute : ExportAttribute
    {
        public ExportDocumentAndFileTypeAttribute(string modelDefinitionType, Type nameResourceType, string nameResourceKey, Type defaultFileNameResourceType, string defaultFileNameResourceKey,
            Type fileExtensionNameResourceType, string fileExtensionNameResourceKey, string fileType, string fileExtension, string option9, bool option10, string option11,
            double relativeImportance, string option13, bool option14, bool option15, string openCommandFormat, string smallImageUri, string largeImageUri, string option19,
            bool option20, UserAddableState userAddableState, bool option22, bool option23, string smallPaletteImageUri, string largePaletteImageUri, bool option26, bool option27,
            CodeReadiness codeReadiness, string option29, CodeReadiness paletteCodeReadiness, bool option31, bool option32)
            : base(typeof(IDocumentType))
        {
            ModelDefinitionType = modelDefinitionType;
            NameResourceType = nameResourceType;
            NameResourceKey = nameResourceKey;
            DefaultFileNameResourceKey = defaultFileNameResourceKey;
            FileExtensionNameResourceType = fileExtensionNameResourceType;
            FileExtensionNameResourceKey = fileExtensionNameResourceKey;
            FileExtension = fileExtension;
            RelativeImportance = relativeImportance;
            UserAddableState = userAddableState;
            CodeReadiness = codeReadiness;
            Arguments = new object[]
            {
                modelDefinitionType, nameResourceType, nameResourceKey, defaultFileNameResourceType, defaultFileNameResourceKey, fileExtensionNameResourceType,
                fileExtensionNameResourceKey, fileType, fileExtension, option9, option10, option11, relativeImportance, option13, option14, option15, openCommandFormat,
                smallImageUri, largeImageUri, option19, option20, userAddableState, option22, option23, smallPaletteImageUri, largePaletteImageUri, option26, option27,
                codeReadiness, option29, paletteCodeReadiness, option31, option32
            };
        }

        public string ModelDefinitionType { get; }
        public Type NameResourceType { get; }
        public string NameResourceKey { get; }
        public string DefaultFileNameResourceKey { get; }
        public Type FileExtensionNameResourceType { get; }
        public string FileExtensionNameResourceKey { get; }
        public string FileExtension { get; }
        public double RelativeImportance { get; }
        public UserAddableState UserAddableState { get; }
        public CodeReadiness CodeReadiness { get; }
        public IReadOnlyList<object> Arguments { get; }
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    public interface IInitializeEnvoy
    {
    }

    // Makes a service of an envoy (a document's project item).
    public interface IEnvoyServiceFactory
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType) : base(typeof(IEnvoyServiceFactory))
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindsToModelDefinitionTypeAttribute : Attribute
    {
        public BindsToModelDefinitionTypeAttribute(string modelDefinitionType)
        {
            ModelDefinitionType = modelDefinitionType;
        }

        public string ModelDefinitionType { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvidedInterfaceAttribute : Attribute
    {
        public ProvidedInterfaceAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }
}

namespace NationalInstruments.ProjectExplorer
{
    public interface IProjectItemInfo
    {
    }

    public interface IProjectItemProvideContextMenuItems
    {
    }
}

namespace NationalInstruments.SoftFrontPanel.Design
{
    public interface ISoftFrontPanel
    {
        string UnlocalizedInstrumentName { get; }
    }
}

namespace NationalInstruments.InstrumentFramework.Document.SourceModel
{
    using NationalInstruments.Shell;
    using NationalInstruments.SoftFrontPanel.Design;
    using NationalInstruments.SourceModel.Envoys;

    public abstract class BaseSoftFrontPanel : ISoftFrontPanel
    {
        protected BaseSoftFrontPanel(string unlocalizedInstrumentName)
        {
            UnlocalizedInstrumentName = unlocalizedInstrumentName;
        }

        public string UnlocalizedInstrumentName { get; }
    }

    public abstract class BaseNonFileBackedTaskDocumentType : IDocumentType
    {
    }

    public abstract class BaseUnifiedTaskDocumentType : IDocumentType
    {
        protected abstract string DefaultSoftFrontPanel { get; }
    }

    public abstract class BaseTaskInitializeEnvoyFactory : IEnvoyServiceFactory
    {
    }

    public abstract class BaseUnifiedTaskInitializeEnvoyFactory : IEnvoyServiceFactory
    {
    }

    public abstract class BaseUnifiedTaskProjectItemInfoFactory : IEnvoyServiceFactory
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Document.Resources
{
    public static class Strings
    {
        public static string FileExtensionName => "Soft Front Panel Document";
    }
}
