/*
 * Gathers user-facing message texts and format templates, plus a few fixed file names and service
 * addresses. Constants are compiled into each caller. The static fields are built once, when the
 * class is initialized, from UIAccess.Product's product and story names, so later changes to those
 * names don't reach them.
 */
using System;
using System.Linq;
using UIAccess = Depiction.UI.Core.UIAccess;

namespace Depiction.Resources {
    /// <summary>
    /// Callers fill placeholders such as {0} with string.Format. Const members are copied into
    /// referencing assemblies, which must be rebuilt when a value changes.
    /// </summary>
    public static class StringConstants {
        public const string ElementFileIsInvalid = "Element file: {0} is invalid. This type of element will not be available until its element file is fixed. Please either delete it or correct it.";
        public const string GetHighRes = "Get high-res imagery";
        public const string CannotAddElevationData = "Unable to add elevation data";
        public const string CannotCreateElementMessage = "Internal error: Element definition cannot be loaded.";
        public const string CopyElementToLibrary = "Copy element to library";
        /// <summary>
        /// Holds the extension without a leading dot.
        /// </summary>
        public const string ElementFileExtension = "dml";
        public const string DeleteElement = "Delete element";
        public const string ErrorParsingEmailLocation = "Could not parse location in email's subject line: {0}";
        public const string ErrorParsingEmailSubject = "Could not parse email's subject line: {0}";
        public const string FeatureIsDisabled = "This feature is currently disabled.";
        public const string ElementDefinitionVersion = "1.0.0";
        public const string EditElementShape = "Edit element shape";
        public const string RadiusMustBeADouble = "Radius must be a double";
        public const string ReferenceCountBelowZero = "ThreadsafeReferenceCount decremented below zero";
        public const string AttemptedToCreatePropertyWithNullValue = "Attempted to create Property with null Value";
        public const string EnterStoryLocationBeforeClickingGo = "Type in a location before clicking the \"Go to location\" button";
        public const string PortalUrl = "http://portal.example/catalog/auth/";
        public const string DepictionWcsServerUrl = "http://portal.example/geoserver/wcs/";
        public const string CoverageNameSpace = "depiction:test";
        public const string SelectPropertyType = "Select a type for the property to be added.";
        public const string PropertyWithSameNameExists = "A property with that name already exists.";
        public const string SelectSingleElement = "Please select only one element for registration.";
        public const string SelectElements = "Please select at least one element to act on.";
        public const string EnterPropertyName = "Enter a name for the property to be added.";
        public const string DeleteRevealerQuestion = "Delete revealer: ";

        //messages
        public static string AddAnnotation = "Add annotation";
        /// <summary>
        /// Built by the static initializer from UIAccess.Product.ProductName, so that product value
        /// must be available the first time any non-const member of this class is read.
        /// </summary>
        public static string CouldNotRetrieveQuickstartData = string.Format("{0} could not retrieve the list of Quickstart items for your area. You might not be connected to the Internet, or the service may be having problems.\n\nPlease connect to the Internet, or try again later via the Add Content control.", UIAccess.Product.ProductName);
        public static string SpecialPropertyNameForLocationFromEmailSubject = "*location from email subject*";
        public static string JumpToRegion = string.Format("Center on {0} area", UIAccess.Product.StoryName);
        /// <summary>
        /// Passing "{0}" as the first argument leaves a placeholder in the result: with story name
        /// Region, the text becomes "Location ({0}) is outside Region area...", ready for a second
        /// Format with the location.
        /// </summary>
        public static string LatLongNotInRegion = string.Format("Location ({0}) is outside {1} area.\n\nProceed with placement?", "{0}", UIAccess.Product.StoryName);
        public static string LatLongNotInRegionTitle = string.Format("Outside {0} area", UIAccess.Product.StoryName);
        /// <summary>
        /// Uses the same trick, keeping {0} for the requested item while the story name is filled
        /// in now.
        /// </summary>
        public static string NullGMLData = string.Format("The server has no data for \"{0}\" in the {1} area", "{0}", UIAccess.Product.StoryName);
        public static string WouldYouLikeToSaveStoryBeforeExit = string.Format("Would you like to save the current {0} before exiting?", UIAccess.Product.StoryName);
        public static string WouldYouLikeToSaveStoryBeforeUpdate = string.Format("Would you like to save the current {0} before exiting to update?", UIAccess.Product.StoryName);
        public static string WouldYouLikeToSaveStoryBeforeOpen = string.Format("Would you like to save the current {0} before loading?", UIAccess.Product.StoryName);
        public static string WouldYouLikeToSaveStoryBeforeNew = string.Format("Would you like to save the current {0} before starting the new one?", UIAccess.Product.StoryName);
        /// <summary>
        /// This is the only readonly field of the formatted group; the other static strings can be
        /// reassigned at run time.
        /// </summary>
        public static readonly string WouldYouLikeToSaveTitle = string.Format("Save {0}", UIAccess.Product.StoryName);

        public const string AddDepictionContent = "Add content...";
        public const string DisplayDepictionContent = "Display content...";
        public const string Elevation = "Elevation";
        public const string DoNotKnowHowToGetImageMessage = "Do not know how to get image data from {0}";
        public const string FileDoesNotExistMessage = "File does not exist: {0}";
        public const string UnknownFileExtension = "Unknown file extension when loading coverage, {0}.";
        public const string CannotOpenFile = "Cannot open file {0}";
        /// <summary>
        /// A concatenation of constants is still a compile-time constant, so this field can stay
        /// const.
        /// </summary>
        public const string CsvFileMissingData = "Could not find any data in the CSV file: {0}" + "\r" + "Does this file have a header containing information to geocode the records?";
        public const string CsvFileMissingHeader = "Your file is either missing a header row or is not a CSV file: {0}";
        public const string CouldNotGeocodeAddress = "Could not geocode address at:\n {0}";
        public const string CouldNotGeoLocateThisElement = "Could not geocode this element.";
        public const string NoInternetConnectionCannotGetEmail = "Could not get email information because the interent could not be detected.";
        /// <summary>
        /// Holds an entire XML status document, declaration and trailing newline included, rather
        /// than display text.
        /// </summary>
        public const string PortalCatalogEntryAccessDeniedError = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<status><error>You do not have privileges to view this entry</error></status>\n";
        public const string PortalCatalogEntryBodyBlankMessage = "No description is available for this portal entry.";
        /// <summary>
        /// Takes two arguments: string.Format(UnableToRetrieveThingPlusErrorMessage, "a", "b")
        /// gives "Unable to retrieve a : b".
        /// </summary>
        public const string UnableToRetrieveThingPlusErrorMessage = "Unable to retrieve {0} : {1}";
        /// <summary>
        /// File and directory names, not messages, kept with the other constants.
        /// </summary>
        public const string TempSaveDirectory = "tempSaveDir";
        public const string StoryFilename = "storyMemento.xml";
    }

    /// <summary>
    /// A separate class, so its fields are formatted when it is first used, independently of
    /// StringConstants; it needs UIAccess.Product available in the same way.
    /// </summary>
    public static class StringConstantsUI {
        public static string OpenButtonText = string.Format("open {0}", UIAccess.Product.StoryName);
        public static string NewButtonText = string.Format("new {0}", UIAccess.Product.StoryName);
        public static string UpdateDialogTitle = string.Format("Update {0}", UIAccess.Product.ProductName);
    }
}
