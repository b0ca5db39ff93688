/*
 * Declares the signal catalogue for the IDtm interface as static readonly fields of a nested class
 * and fills them once in the static constructor. Property signals are groups with a Get member;
 * the two writable groups also have a Set member, which the state machine uses. Method signals are
 * SignalType instances whose feature flags mark them as tasks, as internal or as waited on at
 * shutdown. Release and StopCommunication are asynchronous groups with Begin and End members. The
 * state machine compares signals with these fields by reference, so each field must hold the one
 * instance created here.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	/// <summary>
	/// The signal catalogue for the IDtm interface.
	/// </summary>
	internal static partial class FdtSignal
	{
		#region --- Dtm namespace ---

		internal static partial class Dtm
		{
			internal partial class IDtm
			{
				#region --- Property Signals ---

				/// <summary>
				/// DtmSystemGuiLabel and TraceLevel are the only writable property groups; every
				/// other property is a read-only group, and the role groups are built from a
				/// separate role-aware group type.
				/// </summary>
				public static readonly PropertySignalGroup<IDtm, string> DtmSystemGuiLabel;
				public static readonly ReadonlyPropertySignalGroup<IDtm, TypeInfo> ActiveType;
				public static readonly ReadonlyPropertySignalGroup<IDtm, Guid> DtmSystemTag;
				public static readonly ReadonlyPropertySignalGroup<IDtm, Version> FdtVersion;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> Channels;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> ChildDtmEvents;
				public static readonly ReadonlyPropertyRoleSignalGroup<IDtm, bool> CommandFunction;
				public static readonly ReadonlyPropertyRoleSignalGroup<IDtm, bool> Comparison;
				public static readonly ReadonlyPropertyRoleSignalGroup<IDtm, bool> DeviceData;
				public static readonly ReadonlyPropertySignalGroup<IDtm, VoidSignalResult> DtmInformation;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> DtmMessaging;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> DtmUiMessaging;
				public static readonly ReadonlyPropertyRoleSignalGroup<IDtm, VoidSignalResult> Functions;
				public static readonly ReadonlyPropertySignalGroup<IDtm, VoidSignalResult> HardwareInformation;
				public static readonly ReadonlyPropertyRoleSignalGroup<IDtm, VoidSignalResult> InstanceData;
				public static readonly ReadonlyPropertyRoleSignalGroup<IDtm, VoidSignalResult> NetworkData;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> NetworkInfoValidation;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> DeviceCustomConfiguration;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> InstanceCustomConfiguration;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> OnlineOperations;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> Ports;
				public static readonly ReadonlyPropertyRoleSignalGroup<IDtm, bool> ProcessData;
				public static readonly ReadonlyPropertySignalGroup<IDtm, bool> ProcessImage;
				public static readonly ReadonlyPropertyRoleSignalGroup<IDtm, VoidSignalResult> Reporting;
				public static readonly PropertySignalGroup<IDtm, TraceEventType> TraceLevel;

				#endregion

				#region --- Signals ---

				/// <summary>
				/// Init, InitData, BeginConfiguration, LoadData, EnableCommunication and
				/// DisableCommunication are created with SignalFeatures.Task, while Run and
				/// GetDtmRoleAccess get no feature flags.
				/// </summary>
				public static readonly SignalType<IDtm, InitParameters, VoidSignalResult> Init;
				public static readonly SignalType<IDtm, InitDataParameters, VoidSignalResult> InitData;
				public static readonly SignalType<IDtm, VoidSignalResult> BeginConfiguration;
				public static readonly SignalType<IDtm, VoidSignalResult> Run;
				public static readonly SignalType<IDtm, LoadDataParameters, VoidSignalResult> LoadData;
				public static readonly SignalType<IDtm, GetDtmRoleAccessParameters, Fdt.Dtm.IDtmRoleAccess> GetDtmRoleAccess;
				/// <summary>
				/// An asynchronous group: the state machine moves to Releasing on Release.Begin and
				/// to Released on Release.End.
				/// </summary>
				public static readonly AsyncSignalGroup<IDtm, BeginReleaseParameters, VoidSignalResult> Release;
				public static readonly SignalType<IDtm, EnableCommunicationParameters, VoidSignalResult> EnableCommunication;
				public static readonly SignalType<IDtm, VoidSignalResult> DisableCommunication;

				/// <summary>
				/// Events with neither parameters nor result; the constructor gives two of them the
				/// WaitOnShutdown feature.
				/// </summary>
				public static readonly ActionSignalType<IDtm> ActiveTypeChanged;
				public static readonly ActionSignalType<IDtm> OnlineStateChanged;
				public static readonly ActionSignalType<IDtm> DeviceTypeCheckFinished;
				public static readonly ActionSignalType<IDtm> CommunicationInProgressChanged;

				/// <summary>
				/// Allowed only in the CommunicationAllowed state, where both Begin and End may run
				/// in parallel; its Begin member gets its own exception settings in the static
				/// constructor.
				/// </summary>
				public static readonly AsyncSignalGroup<IDtm, VoidSignalResult> StopCommunication;

				/// <summary>
				/// Runs once, before IDtm is first used. StopCommunication must be created before
				/// its Begin member is given exception settings, which is why those assignments
				/// come last.
				/// </summary>
				static IDtm()
				{
					DtmSystemGuiLabel = new PropertySignalGroup<IDtm, string>("DtmSystemGuiLabel");
					ActiveType = new ReadonlyPropertySignalGroup<IDtm, TypeInfo>("ActiveType");
					DtmSystemTag = new ReadonlyPropertySignalGroup<IDtm, Guid>("DtmSystemTag");
					FdtVersion = new ReadonlyPropertySignalGroup<IDtm, Version>("FdtVersion");
					Channels = new ReadonlyPropertySignalGroup<IDtm, bool>("Channels");
					ChildDtmEvents = new ReadonlyPropertySignalGroup<IDtm, bool>("ChildDtmEvents");
					CommandFunction = new ReadonlyPropertyRoleSignalGroup<IDtm, bool>("CommandFunction");
					Comparison = new ReadonlyPropertyRoleSignalGroup<IDtm, bool>("Comparison");
					DeviceData = new ReadonlyPropertyRoleSignalGroup<IDtm, bool>("DeviceData");
					DtmInformation = new ReadonlyPropertySignalGroup<IDtm, VoidSignalResult>("DtmInformation");
					DtmMessaging = new ReadonlyPropertySignalGroup<IDtm, bool>("DtmMessaging");
					DtmUiMessaging = new ReadonlyPropertySignalGroup<IDtm, bool>("DtmUiMessaging");
					Functions = new ReadonlyPropertyRoleSignalGroup<IDtm, VoidSignalResult>("Functions");
					HardwareInformation = new ReadonlyPropertySignalGroup<IDtm, VoidSignalResult>("HardwareInformation");
					InstanceData = new ReadonlyPropertyRoleSignalGroup<IDtm, VoidSignalResult>("InstanceData");
					NetworkData = new ReadonlyPropertyRoleSignalGroup<IDtm, VoidSignalResult>("NetworkData");
					NetworkInfoValidation = new ReadonlyPropertySignalGroup<IDtm, bool>("NetworkInfoValidation");
					DeviceCustomConfiguration = new ReadonlyPropertySignalGroup<IDtm, bool>("DeviceCustomConfiguration");
					InstanceCustomConfiguration = new ReadonlyPropertySignalGroup<IDtm, bool>("InstanceCustomConfiguration");
					OnlineOperations = new ReadonlyPropertySignalGroup<IDtm, bool>("OnlineOperations");
					Ports = new ReadonlyPropertySignalGroup<IDtm, bool>("Ports");
					ProcessData = new ReadonlyPropertyRoleSignalGroup<IDtm, bool>("ProcessData");
					ProcessImage = new ReadonlyPropertySignalGroup<IDtm, bool>("ProcessImage");
					Reporting = new ReadonlyPropertyRoleSignalGroup<IDtm, VoidSignalResult>("Reporting");
					TraceLevel = new PropertySignalGroup<IDtm, TraceEventType>("TraceLevel");

					Init = new SignalType<IDtm, InitParameters, VoidSignalResult>("Init", SignalFeatures.Task);
					InitData = new SignalType<IDtm, InitDataParameters, VoidSignalResult>("InitData", SignalFeatures.Task);
					BeginConfiguration = new SignalType<IDtm, VoidSignalResult>("BeginConfiguration", SignalFeatures.Task);
					Run = new SignalType<IDtm, VoidSignalResult>("Run");
					LoadData = new SignalType<IDtm, LoadDataParameters, VoidSignalResult>("LoadData", SignalFeatures.Task);
					GetDtmRoleAccess = new SignalType<IDtm, GetDtmRoleAccessParameters, Fdt.Dtm.IDtmRoleAccess>(
						"GetDtmRoleAccess");
					// Release is the only signal in this catalogue created with
					// SignalFeatures.Internal.
					Release = new AsyncSignalGroup<IDtm, BeginReleaseParameters, VoidSignalResult>("Release", SignalFeatures.Internal);
					EnableCommunication = new SignalType<IDtm, EnableCommunicationParameters, VoidSignalResult>(
						"EnableCommunication", SignalFeatures.Task);
					DisableCommunication = new SignalType<IDtm, VoidSignalResult>("DisableCommunication", SignalFeatures.Task);
					// Only ActiveTypeChanged and OnlineStateChanged get WaitOnShutdown, whose
					// value is the same as AutoResponseWhenInvalidState; DeviceTypeCheckFinished
					// and CommunicationInProgressChanged use the default features.
					ActiveTypeChanged = new ActionSignalType<IDtm>("ActiveTypeChanged", SignalFeatures.WaitOnShutdown);
					OnlineStateChanged = new ActionSignalType<IDtm>("OnlineStateChanged", SignalFeatures.WaitOnShutdown);
					DeviceTypeCheckFinished = new ActionSignalType<IDtm>("DeviceTypeCheckFinished");
					CommunicationInProgressChanged = new ActionSignalType<IDtm>("CommunicationInProgressChanged");
					StopCommunication = new AsyncSignalGroup<IDtm, VoidSignalResult>("StopCommunication");
					// StopCommunication.Begin is the only signal in this catalogue whose
					// ExpectedExceptions and CreateDefaultException are set; the three FDT
					// exception types are listed through the settable ExpectedExceptions property.
					StopCommunication.Begin.ExpectedExceptions =
						new System.Collections.Generic.List<Type>()
						{
							typeof (FdtInvalidReferenceException),
							typeof (FdtInvalidStateException),
							typeof (FdtOperationFailedException)
						};
					// The factory receives the signal being processed and the inner exception.
					// Cast gives the typed StopCommunication.Begin signal so its FullName can be
					// put into the message, and the inner exception is wrapped in an
					// FdtOperationFailedException.
					StopCommunication.Begin.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = StopCommunication.Begin.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException,
							"The device model has raised an exception during the {0} call.", signal.FullName);
					};
				}

				#endregion

				#region --- Signal Parameter types ---

				/// <summary>
				/// Holds the role container given to the constructor and serves as the base of
				/// DeviceRolePropertySetterParameters.
				/// </summary>
				public class DeviceRoleAccessParameters : IDeviceRoleAccessParameters
				{
					public IDeviceRoleContainer RoleContainer { get; private set; }

					public DeviceRoleAccessParameters(IDeviceRoleContainer roleContainer)
					{
						RoleContainer = roleContainer;
					}
				}

				/// <summary>
				/// Adds a value of type T to the role access parameters; the role container is
				/// passed on to the base constructor.
				/// </summary>
				public class DeviceRolePropertySetterParameters<T> : DeviceRoleAccessParameters
				{
					public T PropertyValue { get; private set; }

					public DeviceRolePropertySetterParameters(IDeviceRoleContainer roleContainer, T propertyValue) : base(roleContainer)
					{
						PropertyValue = propertyValue;
					}
				}

				public partial class InitParameters
				{
					/// <summary>
					/// Gets the value of the argument 'dtmRootPath'.
					/// </summary>
					public string DtmRootPath { get; private set; }
					/// <summary>
					/// Gets the value of the argument 'userData'.
					/// </summary>
					public string UserData { get; private set; }
				}

				#endregion
			}
		}

		#endregion
	}
}
