/*
 * Turns a semantic definition string from the configuration resources into an FDT SemanticInfo. A
 * single field names a PredefinedResourceItemSemantic value that maps to a predefined image
 * semantic. Two or three fields form ApplicationDomain;SemanticId, and any third field is ignored.
 * Every result passes SemanticInfo.Verify, and format or verification errors surface as
 * ResourceValidationException.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
    /// <summary>
    /// Represents the semantic information of a resource item.
    /// </summary>
    internal class ResourceItemSemantic
    {
        private const char SemanticFieldsSeparator = ';';
        /// <summary>
        /// Field counts are checked after trailing separators are trimmed: one means predefined,
        /// two or three mean custom, and four or more are rejected.
        /// </summary>
        private const int FieldsCountForSemanticMax = 3;
        private const int FieldsCountForSemanticMin = 2;
        private const int FieldsCountForPredefinedSemantic = 1;


        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceItemSemantic"/> class.
        /// </summary>
        /// <param name="applicationDomain">Application domain.</param>
        /// <param name="semanticId">Semantic Id.</param>
        protected ResourceItemSemantic(string applicationDomain, string semanticId)
        {
            this.FdtSemanticInfo = new SemanticInfo(applicationDomain, semanticId);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceItemSemantic"/> class.
        /// </summary>
        /// <param name="predefinedSemanticInfo">Predefined semantic information.</param>
        private ResourceItemSemantic(PredefinedResourceItemSemantic predefinedSemanticInfo)
        {
            // Any value other than these two members, for example a numeric string accepted by
            // Enum.Parse, throws here and is wrapped by CreatePredefinedSemanticInfo.
            switch (predefinedSemanticInfo)
            {
                case PredefinedResourceItemSemantic.DeviceTypeImage:
                    this.FdtSemanticInfo = PredefinedSemanticInfo.ConceptualImage;
                    break;
                case PredefinedResourceItemSemantic.DevicePhoto:
                    this.FdtSemanticInfo = PredefinedSemanticInfo.PhotoRealisticImage;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("predefinedSemanticInfo");
            }
        }

        internal SemanticInfo FdtSemanticInfo { get; private set; }

        /// <summary>
        /// Single entry point for parsing; definitionKey is used only in error messages.
        /// </summary>
        internal static ResourceItemSemantic FromString(DtmLogger dtmLogger, string definitionKey,
            string definitionFromResource)
        {
            if (null == dtmLogger)
            {
                throw new ArgumentNullException("dtmLogger");
            }
            // Empty strings are rejected with ArgumentNullException just like null, so
            // CreateSemanticInfo always gets non-empty input.
            if (string.IsNullOrEmpty(definitionKey))
            {
                throw new ArgumentNullException("definitionKey");
            }
            if (string.IsNullOrEmpty(definitionFromResource))
            {
                throw new ArgumentNullException("definitionFromResource");
            }

            return CreateSemanticInfo(dtmLogger, definitionKey, definitionFromResource);
        }

        private static ResourceItemSemantic CreateSemanticInfo(DtmLogger dtmLogger, string definitionKey, string definitionFromResource)
        {
            ResourceItemSemantic resourceItemSemantic;

            // remove the last ; because it is not a part of the SemanticInfo
            definitionFromResource = definitionFromResource.TrimEnd(SemanticFieldsSeparator);

            // Examples: "Domain;Id;" trims to "Domain;Id" and gives two fields; "DevicePhoto;;"
            // trims to "DevicePhoto" and gives one; ";" trims to "" and gives one empty field,
            // which then fails in Enum.Parse.
            var applicationDomainAndSemanticId = definitionFromResource.Split(
                SemanticFieldsSeparator);

            // The untrimmed-field check passes the whole trimmed string to the predefined parser,
            // not the split array.
            if (applicationDomainAndSemanticId.Length == FieldsCountForPredefinedSemantic)
            {
                resourceItemSemantic = CreatePredefinedSemanticInfo(dtmLogger, definitionKey, definitionFromResource);
            }
            else if (applicationDomainAndSemanticId.Length > FieldsCountForSemanticMax
                || applicationDomainAndSemanticId.Length < FieldsCountForSemanticMin)
            {
                throw ResourceValidationException.New(
                    typeof(ResourceItemSemantic),
                    dtmLogger,
                    "The resource definition with key \"{0}\" has a wrong format: \"{1}\". Expected Format: \"ApplicationDomain;SemanticId\".",
                    definitionKey,
                    definitionFromResource);
            }
            else
            {
                // With three fields, only the first two are used.
                var applicationDomain = applicationDomainAndSemanticId[0];
                var semanticId = applicationDomainAndSemanticId[1];

                // A leading separator such as ";Id" yields an empty application domain and is
                // rejected.
                if (string.IsNullOrEmpty(applicationDomain) || string.IsNullOrEmpty(semanticId))
                {
                    throw ResourceValidationException.New(
                        typeof(ResourceItemSemantic),
                        dtmLogger,
                        "The resource definition with key \"{0}\" has a wrong format: \"{1}\". Expected Format: \"ApplicationDomain;SemanticId\".",
                        definitionKey,
                        definitionFromResource);
                }

                resourceItemSemantic = new ResourceItemSemantic(applicationDomain, semanticId);
            }

            try
            {
                // Verify runs for predefined semantics too; any exception it raises is wrapped
                // with the definition key.
                resourceItemSemantic.FdtSemanticInfo.Verify();
            }
            catch (Exception e)
            {
                throw ResourceValidationException.New(
                    typeof(ResourceItemSemantic),
                    dtmLogger,
                    e,
                    "The parsing of the resource definition with key \"{0}\" failed because of FDT contract validation raised an exception.",
                    definitionKey);
            }

            return resourceItemSemantic;
        }

        private static ResourceItemSemantic CreatePredefinedSemanticInfo(DtmLogger dtmLogger, string definitionKey, string definitionFromResource)
        {
            try
            {
                // Enum.Parse is case-sensitive here and throws for unknown names, empty strings
                // and surrounding whitespace, so values like "devicephoto" are rejected.
                return new ResourceItemSemantic(
                    (PredefinedResourceItemSemantic)Enum.Parse(
                    typeof(PredefinedResourceItemSemantic),
                    definitionFromResource));
            }
            catch (Exception e)
            {
                throw ResourceValidationException.New(
                    typeof(ResourceItemSemantic),
                    dtmLogger,
                    e,
                    "The resource definition with key \"{0}\" has wrong value of predefined semantic information: \"{1}\". Expected: \"DeviceTypeResource\" or \"DevicePhoto\" or full format: \"ApplicationDomain;SemanticId;\"",
                    definitionKey,
                    definitionFromResource);
            }
        }
    }
}
