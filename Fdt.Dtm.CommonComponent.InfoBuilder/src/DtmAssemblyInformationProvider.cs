using System.Collections.Generic;
using Fdt;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
	/// <summary>
	/// Provides access to the static assembly information included to the DtmConfiguration.manifest file.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	internal sealed class DtmAssemblyInformationProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DtmAssemblyInformationProvider"/> class.
		/// </summary>
		/// <param name="logger">An instance of <see cref="DtmLogger"/> class used to log any information and error messages.</param>
		/// <param name="dtmRootPath">An full path to the root directory of this DTM component's local installation location.</param>
		/// <param name="manifest">An instance of <see cref="DtmConfigurationManifest"/> class, to be used as the data source.</param>
		public DtmAssemblyInformationProvider(DtmLogger logger, string dtmRootPath, DtmConfigurationManifest manifest)
		{
			_Manifest = manifest;
			_Logger = logger;
			_DtmRootPath = dtmRootPath;
		}

		public FdtList<AssemblyInfo> GetCoreAssemblies()
		{
			var result = new FdtList<AssemblyInfo>();
			TryAddAssemblyInfo(result, _Manifest.DtmDeviceModel.AssemblyName);
			TryAddAssemblyInfo(result, _Manifest.DtmConfiguration.AssemblyName);
			return result;
		}

		public FdtList<AssemblyInfo> GetUserInterfaceAssemblies()
		{
			FdtList<AssemblyInfo> result = null;
			if (_Manifest.DtmFunctions != null)
			{
				result = new FdtList<AssemblyInfo>();
				var processed = new HashSet<string>();
				foreach (DtmFunctionReference dtmFunction in _Manifest.DtmFunctions)
				{
					if (processed.Add(dtmFunction.AssemblyName))
					{
						TryAddAssemblyInfo(result, dtmFunction.AssemblyName);
					}
				}
			}
			return result;
		}

		public FdtList<AssemblyInfo> GetStaticFunctionAssemblies()
		{
			FdtList<AssemblyInfo> result = null;
			if (_Manifest.DtmStaticFunctionProvider != null)
			{
				result = new FdtList<AssemblyInfo>();
				TryAddAssemblyInfo(result, _Manifest.DtmStaticFunctionProvider.AssemblyName);
			}
			return result;
		}

		private void TryAddAssemblyInfo(FdtList<AssemblyInfo> assemblyInfoCollection, string assemblyName)
		{
			AssemblyInfo assemblyInfo = null;
			if ((_Manifest.DtmAssemblies != null) && (_Manifest.DtmAssemblies.TryGetValue(assemblyName, out assemblyInfo)))
			{
				assemblyInfoCollection.Add(assemblyInfo.Clone());
			}
			else
			{
				_Logger.LogError(this, "Cannot find assembly information in DtmConfiguration.manifest: " + assemblyName);
				throw ExceptionFactory.FdtOperationFailedException("Cannot find assembly information in DtmConfiguration.manifest: " + assemblyName);
			}
		}

		private readonly DtmLogger _Logger;
		private readonly DtmConfigurationManifest _Manifest;
		private readonly string _DtmRootPath;
	}
}
