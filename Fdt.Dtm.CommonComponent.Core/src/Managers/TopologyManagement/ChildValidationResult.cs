/*
 * Records the outcome of validating one child change on a channel: an add, a reposition or a
 * remove, chosen by which public constructor builds it. The private constructor resets every
 * property, then the chosen constructor fills the fields that action needs and sets exactly one
 * action flag. ValidationMethodName and ActionMethodName map that flag to a pair of method names.
 * EqualsByAction compares only the flags.
 */
using System;

using Fdt.Dtm.CommonComponent.Contract;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    class ChildValidationResult
    {
        #region auto properties

        /// <summary>
        /// All three public constructors chain here, so any field a constructor leaves alone keeps
        /// a neutral default. For example, a remove result has Guid.Empty for the predecessor tag
        /// and the type id.
        /// </summary>
        private ChildValidationResult()
        {
            this.ChannelId = null;
            this.DtmSystemTag = Guid.Empty;
            this.DtmSystemTagOfPredecessor = Guid.Empty;
            this.TypeInfoId = Guid.Empty;
            this.TypeInfoDtmCategory = default(DtmCategory);
            this.IsAddValidation = false;
            this.IsRemoveValidation = false;
            this.IsRepositionValidation = false;
            this.ValidationResult = false;
        }

        /// <summary>
        /// Add variant, the only one carrying type info. typeInfo is dereferenced, so passing null
        /// throws NullReferenceException.
        /// </summary>
        public ChildValidationResult(bool validationResult, string channelId, Guid dtmSystemTag,
            Guid dtmSystemTagOfPredecessor, TypeInfo typeInfo) : this()
        {
            this.ChannelId = channelId;
            this.DtmSystemTag = dtmSystemTag;
            this.DtmSystemTagOfPredecessor = dtmSystemTagOfPredecessor;
            this.TypeInfoId = typeInfo.Id;
            this.TypeInfoDtmCategory = typeInfo.DtmCategory;
            this.IsAddValidation = true;
            this.ValidationResult = validationResult;
        }

        /// <summary>
        /// Reposition variant: it has a predecessor but no type info, so TypeInfoDtmCategory stays
        /// at default(DtmCategory).
        /// </summary>
        public ChildValidationResult(bool validationResult, string channelId, Guid dtmSystemTag,
            Guid dtmSystemTagOfPredecessor) : this()
        {
            this.ChannelId = channelId;
            this.DtmSystemTag = dtmSystemTag;
            this.DtmSystemTagOfPredecessor = dtmSystemTagOfPredecessor;
            this.IsRepositionValidation = true;
            this.ValidationResult = validationResult;
        }

        /// <summary>
        /// Remove variant: only the channel and the DTM system tag are recorded.
        /// </summary>
        public ChildValidationResult(bool validationResult, string channelId, Guid dtmSystemTag) : this()
        {
            this.ChannelId = channelId;
            this.DtmSystemTag = dtmSystemTag;
            this.IsRemoveValidation = true;
            this.ValidationResult = validationResult;
        }

        public string ChannelId
        {
            get;
            private set;
        }

        public Guid DtmSystemTag
        {
            get;
            private set;
        }

        public Guid DtmSystemTagOfPredecessor
        {
            get;
            private set;
        }

        public Guid TypeInfoId
        {
            get;
            private set;
        }

        public DtmCategory TypeInfoDtmCategory
        {
            get;
            private set;
        }

        public bool IsAddValidation
        {
            get;
            private set;
        }

        public bool IsRemoveValidation
        {
            get;
            private set;
        }

        public bool IsRepositionValidation
        {
            get;
            private set;
        }

        public bool ValidationResult
        {
            get;
            private set;
        }

        #endregion auto properties

        #region specific properties

        public string ValidationMethodName
        {
            get
            {
                // Since each public constructor sets exactly one flag, the exception below is
                // reached only when no flag is set.
                if (this.IsAddValidation)
                {
                    return "BeginValidateAddChild";
                }
                if (this.IsRepositionValidation)
                {
                    return "BeginValidateRepositionChild";
                }
                if (this.IsRemoveValidation)
                {
                    return "BeginValidateRemoveChild";
                }

                throw new InvalidOperationException("Failed to get ValidationMethodName. "
                    + "The ChildValidationResult object is wrong initialized.");
            }
        }

        /// <summary>
        /// Uses the same flag order as ValidationMethodName, so an add result yields
        /// BeginValidateAddChild there and BeginChildAdded here.
        /// </summary>
        public string ActionMethodName
        {
            get
            {
                if (this.IsAddValidation)
                {
                    return "BeginChildAdded";
                }
                if (this.IsRepositionValidation)
                {
                    return "BeginChildRepositioned";
                }
                if (this.IsRemoveValidation)
                {
                    return "BeginChildRemoved";
                }

                throw new InvalidOperationException("Failed to get ActionMethodName. "
                    + "The ChildValidationResult object is wrong initialized.");
            }
        }

        #endregion specific properties

        #region methods
        /// <summary>
        /// Only the action kind is compared, so two add results for different channels or with
        /// opposite ValidationResult count as equal. A null other throws NullReferenceException.
        /// </summary>
        public bool EqualsByAction(ChildValidationResult other)
        {
            return this.IsAddValidation == other.IsAddValidation &&
                this.IsRemoveValidation == other.IsRemoveValidation &&
                this.IsRepositionValidation == other.IsRepositionValidation;
        }
        #endregion methods
    }
}
