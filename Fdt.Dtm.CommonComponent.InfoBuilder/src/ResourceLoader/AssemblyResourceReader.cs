using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
    /// <summary>
    /// Provides the methods to read the icon and bitmap resources
    /// provided in the configuration assembly.
    /// </summary>
    internal class AssemblyResourceReader :
        IDisposable
    {
        private const string BitmapResourceName = ".DtmConfiguration.Bitmaps";
        private const string IconResourceName = ".DtmConfiguration.Icons";

        private readonly DtmLogger _Logger;


        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyResourceReader" /> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="configurationAssembly">The configuration assembly.</param>
        /// <exception cref="System.ArgumentNullException">
        /// logger
        /// or
        /// configurationAssembly.
        /// </exception>
        internal AssemblyResourceReader(DtmLogger logger, Assembly configurationAssembly)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }
            if (null == configurationAssembly)
            {
                throw new ArgumentNullException("configurationAssembly");
            }
            _Logger = logger;
            this.Icons = new Dictionary<string, Icon>();
            this.Bitmaps = new Dictionary<string, Bitmap>();
            this.IconResourceDefinitions = new Dictionary<string, string>();
            this.BitmapResourceDefinitions = new Dictionary<string, string>();

            string resourceName = String.Empty;
            try
            {
                resourceName = configurationAssembly.GetName().Name + IconResourceName;
                this.ReadResources(configurationAssembly, resourceName, true);
            }
            catch (Exception e)
            {
                _Logger.LogError(this, e, "Assembly configuration resource for Icons is not available. No icons found. Expected resource: \"{1}\", Assembly: \"{0}\"", configurationAssembly.Location, resourceName);
            }

            try
            {
                resourceName = configurationAssembly.GetName().Name + BitmapResourceName;
                this.ReadResources(configurationAssembly, resourceName, false);
            }
            catch (Exception e)
            {
                _Logger.LogError(this, e, "Assembly configuration resource for Bitmaps is not available. No bitmaps found. Expected resource: \"{1}\", Assembly: \"{0}\"", configurationAssembly.Location, resourceName);
            }
        }

        /// <summary>
        /// Gets the dictionary with the icon resource definitions.
        /// The dictionary key represents the unique name of the resource.
        /// </summary>
        /// <value>
        /// The dictionary with resource definitions as strings.
        /// </value>
        internal Dictionary<string, string> IconResourceDefinitions { get; private set; }

        /// <summary>
        /// Gets the dictionary with bitmap resource definitions.
        /// The dictionary key represents the unique name of the resource.
        /// </summary>
        /// <value>
        /// The dictionary with resource definitions as strings.
        /// </value>
        internal Dictionary<string, string> BitmapResourceDefinitions { get; private set; }

        /// <summary>
        /// Gets the dictionary with icon resources.
        /// The dictionary key represents the unique name of the icon.
        /// </summary>
        /// <value>
        /// The dictionary with icons.
        /// </value>
        internal Dictionary<string, Icon> Icons { get; private set; }

        /// <summary>
        /// Gets the dictionary with bitmap resources.
        /// The dictionary key represents the unique name of the bitmap.
        /// </summary>
        /// <value>
        /// The dictionary with bitmaps.
        /// </value>
        internal Dictionary<string, Bitmap> Bitmaps { get; private set; }


        /// <summary>
        /// Trys to read an icon from a file.
        /// </summary>
        /// <param name="path">The full path to the file.</param>
        /// <returns>The icon read from file, or null in case of errors while reading the file.</returns>
        internal Icon LoadIconFromFile(string path)
        {
            Icon icon = null;

            try
            {
                icon = new Icon(path);
            }
            catch (Exception e)
            {
                _Logger.LogError(this, e, "Error loading icon file: {0}", path);
            }
            return icon;
        }

        /// <summary>
        /// Trys to read a bitmap from a file.
        /// </summary>
        /// <param name="path">The full path to the file.</param>
        /// <returns>The bitmap read from file, or null in case of errors while reading the file.</returns>
        internal Bitmap LoadBitmapFromFile(string path)
        {
            Bitmap bitmap = null;

            try
            {
                bitmap = new Bitmap(path);
            }
            catch (Exception e)
            {
                _Logger.LogError(this, e, "Error loading bitmap file: {0}", path);
            }
            return bitmap;
        }

        /// <summary>
        /// Releases all resources and the undelying Icon- and Bitmap-Objects hold in Icons- and Bitmaps-dictionaries.
        /// </summary>
        public void Dispose()
        {
            foreach (var icon in this.Icons.Values)
            {
                icon.Dispose();
            }
            this.Icons.Clear();

            foreach (var bitmap in this.Bitmaps.Values)
            {
                bitmap.Dispose();
            }
            this.Bitmaps.Clear();
            this.IconResourceDefinitions.Clear();
            this.BitmapResourceDefinitions.Clear();
        }

        /// <summary>
        /// Reads the assembly resources.
        /// </summary>
        /// <param name="configurationAssembly">The configuration assembly.</param>
        /// <param name="name">The name of the resource to load.</param>
        /// <param name="readIcons">if set to <c>true</c> icons are read, otherwise bitmaps are read.</param>
        private void ReadResources(Assembly configurationAssembly, string name, bool readIcons)
        {
            var resourceManager = new ResourceManager(name, configurationAssembly);

            var resourceSet = resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            if (null == resourceSet)
            {
                _Logger.LogWarning(this, "Assembly configuration resource is not available. Expected resource: \"{1}\", Assembly: \"{0}\"", configurationAssembly.Location, name);
            }
            else
            {
                var resourceEnumerator = resourceSet.GetEnumerator();

                while (resourceEnumerator.MoveNext())
                {
                    var resourceName = (string)resourceEnumerator.Key;
                    if (resourceEnumerator.Value is string)
                    {
                        if (readIcons)
                        {
                            this.IconResourceDefinitions.Add(resourceName, resourceEnumerator.Value as string);
                        }
                        else
                        {
                            this.BitmapResourceDefinitions.Add(resourceName, resourceEnumerator.Value as string);
                        }
                    }
                    if (resourceEnumerator.Value is Icon)
                    {
                        if (readIcons)
                        {
                            this.Icons.Add(resourceName, resourceEnumerator.Value as Icon);
                        }
                    }

                    if ((resourceEnumerator.Value is Bitmap) && (!readIcons))
                    {
                        this.Bitmaps.Add(resourceName, resourceEnumerator.Value as Bitmap);
                    }
                }
                resourceSet.Close();
                resourceSet.Dispose();
                resourceManager.ReleaseAllResources();

                var resourceKeys = readIcons ? Icons.Keys.AsEnumerable() : Bitmaps.Keys.AsEnumerable();
                var definitions = readIcons ? this.IconResourceDefinitions : this.BitmapResourceDefinitions;

                var resourceKeysWithoutTypeReferences = resourceKeys.Where(r => !definitions.Any(
                        d => d.Key.StartsWith(r + ".") || ((d.Key.EndsWith(".ResourceReference") && d.Value.Equals(r))))).ToList();

                foreach (var resourceKeysWithoutTypeReference in resourceKeysWithoutTypeReferences)
                {
                    // An empty type reference makes the definition parser create resource definitions for resources without any definition.
                    definitions.Add(resourceKeysWithoutTypeReference + ".DeviceTypeReference", null);
                }
            }
        }
    }
}
