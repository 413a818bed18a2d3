using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace prironex.lib.Sharp
{
    /// <summary>
    /// Service class for managing Sharp MFP applications within XML data structures.
    /// Provides comprehensive CRUD operations for Sharp application management.
    /// </summary>
    class ApplicationManager
    {
        /// <summary>
        /// All reads and edits work on this document in place, so callers see every change without
        /// a copy being made.
        /// </summary>
        private XDocument _xdoc;

        public ApplicationManager(XDocument xdoc)
        {
            _xdoc = xdoc;
        }

        #region Private XElement Helpers

        /// <summary>
        /// Finds or creates the application-list element in the XML document.
        /// </summary>
        private XElement GetApplicationListElement()
        {
            // Only the first application-list anywhere in the document is used. Creating it when
            // it is missing means a document with no apps can still take its first one.
            XElement applicationList = _xdoc.Descendants("application-list").FirstOrDefault();
            if (applicationList == null)
            {
                // Create the application-list element if it doesn't exist
                applicationList = new XElement("application-list");
                
                // Add it under 'admin-setting/osa'
                var adminSetting = _xdoc.Descendants("admin-setting").FirstOrDefault();
                var osaElement = adminSetting?.Element("osa");
                if (osaElement != null)
                {
                    osaElement.Add(applicationList);
                }
                else
                {
                    // A new application-list is only ever attached under admin-setting/osa. If
                    // that path is absent, nothing is added and the document stays unchanged.
                    throw new Exception("Could not find 'osa' element to append 'application-list' to.");
                }
            }
            return applicationList;
        }

        /// <summary>
        /// Finds the images/osa element for application image management.
        /// </summary>
        private XElement GetImagesOsaElement()
        {
            // Only the first images element is searched. A missing images/osa section is treated
            // as an error, not created.
            var imagesOsa = _xdoc.Descendants("images").FirstOrDefault()?.Element("osa");
            if (imagesOsa == null)
            {
                throw new InvalidOperationException("Could not find images/osa element in XML");
            }
            return imagesOsa;
        }

        /// <summary>
        /// Finds the display-order element for managing application order.
        /// </summary>
        private XElement GetDisplayOrderElement()
        {
            // Unlike the application list, display-order is never created, so AddApplication and
            // RemoveApplication fail on documents without it.
            var displayOrder = _xdoc.Descendants("display-order").FirstOrDefault();
            if (displayOrder == null)
            {
                throw new InvalidOperationException("Could not find display-order element in XML");
            }
            return displayOrder;
        }

        /// <summary>
        /// Gets the first value stored below the autoLoginPassword element.
        /// </summary>
        public string GetBundleId()
        {
            // Returns null when no autoLoginPassword element or no value below it exists.
            return _xdoc.Descendants("autoLoginPassword")
                .Descendants("value")
                .FirstOrDefault()?.Value;
        }

        #endregion

        #region XElement Creation Helpers

        /// <summary>
        /// Creates a Sharp data element with the specified value.
        /// </summary>
        private XElement CreateDataElement(string value)
        {
            return new XElement("data",
                new XElement("value", value)
            );
        }

        /// <summary>
        /// Creates a Sharp data element with an encoding method attribute.
        /// </summary>
        private XElement CreateDataElement(string value, string encodingMethod)
        {
            var element = new XElement("data");
            // The attribute is added before the value child. This mirrors the shape
            // XElementToApplicationModel reads back.
            element.Add(new XAttribute("encodingMethod", encodingMethod));
            element.Add(new XElement("value", value));
            return element;
        }

        /// <summary>
        /// Gets the value of a Sharp data element within an application element.
        /// </summary>
        private string GetElementValue(XElement appElement, string elementName)
        {
            var element = appElement.Element(elementName);
            // Any missing level (element, data or value) yields an empty string rather than null,
            // so callers never have to check for null.
            if (element == null) return string.Empty;
            
            var dataElement = element.Element("data");
            if (dataElement == null) return string.Empty;
            
            return dataElement.Element("value")?.Value ?? string.Empty;
        }

        /// <summary>
        /// Gets a boolean value from a Sharp data element.
        /// </summary>
        private bool GetBoolValue(XElement appElement, string elementName)
        {
            var value = GetElementValue(appElement, elementName);
            // Only a case-insensitive "true" counts as true. An empty, missing or other value
            // reads as false.
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets an integer value from a Sharp data element.
        /// </summary>
        private int GetIntValue(XElement appElement, string elementName)
        {
            var value = GetElementValue(appElement, elementName);
            // A missing or non-numeric value becomes 0, so an application with an unreadable id
            // matches lookups for id 0.
            return int.TryParse(value, out int result) ? result : 0;
        }

        #endregion

        #region Application Model Mapping

        /// <summary>
        /// Converts an XElement application node to an ApplicationModel.
        /// </summary>
        private ApplicationModel XElementToApplicationModel(XElement appElement)
        {
            // Handle bundle-id with encoding method
            var bundleIdElement = appElement.Element("bundle-id")?.Element("data");
            var bundleIdValue = bundleIdElement?.Element("value")?.Value ?? string.Empty;
            // Falls back to "encrypted2" when the attribute is absent, which matches the
            // ApplicationModel default. A round trip therefore always writes the attribute.
            var encodingMethod = bundleIdElement?.Attribute("encodingMethod")?.Value ?? "encrypted2";

            return new ApplicationModel
            {
                Id = GetIntValue(appElement, "id"),
                DisplayName = GetElementValue(appElement, "display-name"),
                UiAddress = GetElementValue(appElement, "ui-address"),
                Timeout = GetIntValue(appElement, "timeout"),
                CustomImage = GetBoolValue(appElement, "custom-image"),
                Type = GetElementValue(appElement, "type"),
                Platform = GetElementValue(appElement, "platform"),
                SizeX = GetIntValue(appElement, "size-x"),
                SizeY = GetIntValue(appElement, "size-y"),
                CustomIcon = GetIntValue(appElement, "custom-icon"),
                EmbeddedApp = GetElementValue(appElement, "embedded-app"),
                BrowserMode = GetElementValue(appElement, "browser-mode"),
                DataSize = GetElementValue(appElement, "data-size"),
                BundleId = bundleIdValue,
                BundleIdEncoding = encodingMethod
            };
        }

        /// <summary>
        /// Converts an ApplicationModel to an XElement application node.
        /// </summary>
        private XElement ApplicationModelToXElement(ApplicationModel app)
        {
            // Children are always written in this fixed order, with nulls written as empty values.
            // ToString uses the current culture, so negative numbers may not render with a plain
            // minus sign under every culture.
            return new XElement("application",
                new XElement("id", CreateDataElement(app.Id.ToString())),
                new XElement("display-name", CreateDataElement(app.DisplayName ?? string.Empty)),
                new XElement("ui-address", CreateDataElement(app.UiAddress ?? string.Empty)),
                new XElement("timeout", CreateDataElement(app.Timeout.ToString())),
                new XElement("custom-image", CreateDataElement(app.CustomImage ? "true" : "false")),
                new XElement("type", CreateDataElement(app.Type ?? string.Empty)),
                new XElement("platform", CreateDataElement(app.Platform ?? string.Empty)),
                new XElement("size-x", CreateDataElement(app.SizeX.ToString())),
                new XElement("size-y", CreateDataElement(app.SizeY.ToString())),
                new XElement("custom-icon", CreateDataElement(app.CustomIcon.ToString())),
                new XElement("embedded-app", CreateDataElement(app.EmbeddedApp ?? string.Empty)),
                new XElement("browser-mode", CreateDataElement(app.BrowserMode ?? string.Empty)),
                new XElement("data-size", CreateDataElement(app.DataSize ?? string.Empty)),
                new XElement("bundle-id", CreateDataElement(app.BundleId ?? string.Empty, app.BundleIdEncoding))
            );
        }

        #endregion

        #region Public Application Management Methods

        /// <summary>
        /// Loads all applications from the XML into a list of ApplicationModels.
        /// </summary>
        /// <returns>A list of ApplicationModel objects.</returns>
        public List<ApplicationModel> LoadApplications()
        {
            try
            {
                var applicationList = GetApplicationListElement();
                // Only direct application children are read. Ones that fail to parse still appear,
                // with empty or zero fields.
                return applicationList.Elements("application")
                    .Select(XElementToApplicationModel)
                    .ToList();
            }
            catch (Exception ex)
            {
                // Every failure, including a missing admin-setting/osa, is wrapped, so callers
                // only need to catch InvalidOperationException.
                throw new InvalidOperationException($"Failed to load applications from XML", ex);
            }
        }

        /// <summary>
        /// Adds a new application to the XML document.
        /// </summary>
        /// <param name="application">The application to add.</param>
        public void AddApplication(ApplicationModel application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));

            try
            {
                var applicationList = GetApplicationListElement();
                
                // Check if application with this ID already exists
                var existingApp = applicationList.Elements("application")
                    .FirstOrDefault(a => GetIntValue(a, "id") == application.Id);
                
                // Ids are compared after integer parsing, so "07" and "7" count as the same id.
                if (existingApp != null)
                {
                    throw new InvalidOperationException($"Application with ID {application.Id} already exists");
                }

                // Convert and add new application
                var appElement = ApplicationModelToXElement(application);
                // The application is appended before its display slot is looked up. If
                // display-order is missing, the exception is thrown after the element is already
                // in the document, so the add is only partly applied.
                applicationList.Add(appElement);

                // Put the application into the first free display position
                var displayOrder = GetDisplayOrderElement();
                var orderElement = GetNextAvailableOrderElement(displayOrder);
                // If every order slot is taken, the application is still added but gets no display
                // position. This happens without any error.
                if (orderElement != null)
                {
                    var valueElement = orderElement.Element("data")?.Element("value");
                    if (valueElement != null)
                    {
                        // The value is only filled when the slot already has a data/value pair. A
                        // bare order element is left as it is.
                        valueElement.Value = application.Id.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to add application with ID {application.Id}", ex);
            }
        }

        /// <summary>
        /// Modifies an existing application in the XML document.
        /// </summary>
        /// <param name="application">The application to modify.</param>
        public void ModifyApplication(ApplicationModel application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));

            try
            {
                var applicationList = GetApplicationListElement();
                var existingApp = applicationList.Elements("application")
                    .FirstOrDefault(a => GetIntValue(a, "id") == application.Id);

                if (existingApp == null)
                {
                    throw new InvalidOperationException($"Application with ID {application.Id} not found");
                }

                // Replace the existing application element with the updated one
                var updatedElement = ApplicationModelToXElement(application);
                // The whole element is rebuilt from the model, so any child or attribute not
                // mapped in ApplicationModelToXElement is lost.
                existingApp.ReplaceWith(updatedElement);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to modify application with ID {application.Id}", ex);
            }
        }

        /// <summary>
        /// Removes an application from the XML document by its ID.
        /// </summary>
        /// <param name="applicationId">The ID of the application to remove.</param>
        public void RemoveApplication(int applicationId)
        {
            try
            {
                var applicationList = GetApplicationListElement();
                var appElement = applicationList.Elements("application")
                    .FirstOrDefault(a => GetIntValue(a, "id") == applicationId);

                if (appElement == null)
                {
                    throw new InvalidOperationException($"Application with ID {applicationId} not found");
                }

                // Remove from application list
                appElement.Remove();

                // Update display order
                var displayOrder = GetDisplayOrderElement();
                // Every order slot holding the id is cleared, not just the first one, so
                // duplicates are handled.
                var orderElements = displayOrder.Elements()
                    .Where(e => e.Name.LocalName.StartsWith("order"))
                    .ToList();

                // The list is already materialised, so the extra ToList only copies it. Values are
                // changed in place and no elements are removed.
                foreach (var orderElement in orderElements.ToList())
                {
                    var valueElement = orderElement.Element("data")?.Element("value");
                    if (valueElement?.Value == applicationId.ToString())
                    {
                        valueElement.Value = "none";
                    }
                }

                // Compact the display order to move empty positions to the end
                CompactDisplayOrder(displayOrder);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to remove application with ID {applicationId}", ex);
            }
        }

        /// <summary>
        /// Sets the display order for applications.
        /// </summary>
        /// <param name="applicationIds">Application IDs in the desired display order.</param>
        public void SetDisplayOrder(params int[] applicationIds)
        {
            try
            {
                var displayOrder = GetDisplayOrderElement();
                // Slots are sorted by number, as the other methods sort them.
                var orderElements = displayOrder.Elements()
                    .Where(e => e.Name.LocalName.StartsWith("order"))
                    .OrderBy(e => ExtractOrderNumber(e.Name.LocalName))
                    .ToList();

                // Clear all existing order values
                foreach (var orderElement in orderElements)
                {
                    var valueElement = orderElement.Element("data")?.Element("value");
                    if (valueElement != null)
                    {
                        // Every slot is reset first, so slots past the given ids end up as "none".
                        // Passing no ids empties the display order.
                        valueElement.Value = "none";
                    }
                }

                // Set the new order
                for (int i = 0; i < applicationIds.Length && i < orderElements.Count; i++)
                {
                    var valueElement = orderElements[i].Element("data")?.Element("value");
                    if (valueElement != null)
                    {
                        valueElement.Value = applicationIds[i].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failed to set display order", ex);
            }
        }

        #endregion

        #region Application Image Management

        /// <summary>
        /// Sets an image for a specific application.
        /// </summary>
        /// <param name="applicationId">The application ID.</param>
        /// <param name="filename">The filename for the image.</param>
        /// <param name="base64ImageData">The base64 encoded image data.</param>
        public void SetApplicationImage(int applicationId, string filename, string base64ImageData)
        {
            try
            {
                var imagesOsa = GetImagesOsaElement();
                var appImageElement = GetApplicationImageElement(imagesOsa, applicationId);

                // An image is only set on an existing applicationN element. This method never
                // creates one.
                if (appImageElement == null)
                {
                    throw new InvalidOperationException($"Application image element with ID {applicationId} not found");
                }

                // Remove existing filename and image-data elements
                appImageElement.Elements("filename").Remove();
                appImageElement.Elements("image-data").Remove();

                // Add new filename element
                var filenameElement = new XElement("filename");
                // An empty filename still leaves an empty filename element in place, so the
                // structure stays the same whether or not a name is given.
                if (!string.IsNullOrEmpty(filename))
                {
                    filenameElement.Add(CreateDataElement(filename));
                }
                appImageElement.Add(filenameElement);

                // Add new image-data element
                var imageDataElement = new XElement("image-data");
                if (!string.IsNullOrEmpty(base64ImageData))
                {
                    var dataElement = new XElement("data");
                    // The image's data element uses an "encoding" attribute. This differs from the
                    // "encodingMethod" attribute that bundle-id uses.
                    dataElement.Add(new XAttribute("encoding", "base64"));
                    dataElement.Add(new XElement("value", base64ImageData));
                    imageDataElement.Add(dataElement);
                }
                appImageElement.Add(imageDataElement);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to set image for application {applicationId}", ex);
            }
        }

        /// <summary>
        /// Gets the image data for a specific application.
        /// </summary>
        /// <param name="applicationId">The application ID.</param>
        /// <returns>A tuple containing the filename and base64 image data, or empty strings if not found.</returns>
        public (string filename, string imageData) GetApplicationImage(int applicationId)
        {
            try
            {
                var imagesOsa = GetImagesOsaElement();
                var appImageElement = GetApplicationImageElement(imagesOsa, applicationId);

                if (appImageElement == null)
                {
                    return (string.Empty, string.Empty);
                }

                string filename = GetElementValue(appImageElement, "filename");
                // The image value is read through its own path, not GetElementValue, but it gives
                // the same empty-string fallback.
                string imageData = appImageElement.Element("image-data")?.Element("data")?.Element("value")?.Value ?? string.Empty;

                return (filename, imageData);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to get image for application {applicationId}", ex);
            }
        }

        /// <summary>
        /// Removes the image for a specific application.
        /// </summary>
        /// <param name="applicationId">The application ID.</param>
        public void RemoveApplicationImage(int applicationId)
        {
            try
            {
                var imagesOsa = GetImagesOsaElement();
                var appImageElement = GetApplicationImageElement(imagesOsa, applicationId);

                if (appImageElement != null)
                {
                    // Remove filename and image-data elements
                    appImageElement.Elements("filename").Remove();
                    appImageElement.Elements("image-data").Remove();

                    // Add empty elements back
                    appImageElement.Add(new XElement("filename"));
                    appImageElement.Add(new XElement("image-data"));
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to remove image for application {applicationId}", ex);
            }
        }

        /// <summary>
        /// Gets all application images from the XML document.
        /// </summary>
        /// <returns>Dictionary with application ID as key and tuple of (filename, imageData) as value.</returns>
        public Dictionary<int, (string filename, string imageData)> GetAllApplicationImages()
        {
            try
            {
                var result = new Dictionary<int, (string filename, string imageData)>();
                var imagesOsa = GetImagesOsaElement();

                // Find all application image elements (application1, application2, etc.)
                var appImageElements = imagesOsa.Elements()
                    .Where(e => e.Name.LocalName.StartsWith("application") && 
                               int.TryParse(e.Name.LocalName.Substring(11), out _))
                    .OrderBy(e => int.Parse(e.Name.LocalName.Substring(11)));

                foreach (var appImageElement in appImageElements)
                {
                    int appId = int.Parse(appImageElement.Name.LocalName.Substring(11));
                    string filename = GetElementValue(appImageElement, "filename");
                    string imageData = appImageElement.Element("image-data")?.Element("data")?.Element("value")?.Value ?? string.Empty;

                    // Entries with neither a filename nor image data are left out, so the
                    // dictionary holds only applications that actually have an image.
                    if (!string.IsNullOrEmpty(filename) || !string.IsNullOrEmpty(imageData))
                    {
                        result[appId] = (filename, imageData);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failed to get all application images", ex);
            }
        }

        /// <summary>
        /// Finds the application image element for a specific application ID.
        /// </summary>
        private XElement GetApplicationImageElement(XElement imagesOsa, int applicationId)
        {
            string elementName = $"application{applicationId}";
            return imagesOsa.Element(elementName);
        }

        /// <summary>
        /// Adds a new application image element to the images/osa section.
        /// </summary>
        private void AddApplicationImage(int applicationId, string filename, string base64ImageData)
        {
            try
            {
                var imagesOsa = GetImagesOsaElement();
                
                // Check if the application image element already exists
                var existingAppImage = GetApplicationImageElement(imagesOsa, applicationId);
                // An existing element is left untouched, so calling this again does not overwrite
                // the image.
                if (existingAppImage == null)
                {
                    // Create new application image element
                    var appImageElement = new XElement($"application{applicationId}");
                    
                    // Add filename element
                    var filenameElement = new XElement("filename");
                    if (!string.IsNullOrEmpty(filename))
                    {
                        filenameElement.Add(CreateDataElement(filename));
                    }
                    appImageElement.Add(filenameElement);
                    
                    // Add image-data element
                    var imageDataElement = new XElement("image-data");
                    if (!string.IsNullOrEmpty(base64ImageData))
                    {
                        var dataElement = new XElement("data");
                        dataElement.Add(new XAttribute("encoding", "base64"));
                        dataElement.Add(new XElement("value", base64ImageData));
                        imageDataElement.Add(dataElement);
                    }
                    appImageElement.Add(imageDataElement);
                    
                    // Add to images/osa
                    imagesOsa.Add(appImageElement);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to add image element for application {applicationId}", ex);
            }
        }

        #endregion

        #region Display Order Management

        /// <summary>
        /// Gets the current display order.
        /// </summary>
        /// <returns>List of application IDs in display order.</returns>
        public List<int> GetDisplayOrder()
        {
            try
            {
                var displayOrder = GetDisplayOrderElement();
                var orderElements = displayOrder.Elements()
                    .Where(e => e.Name.LocalName.StartsWith("order"))
                    .OrderBy(e => ExtractOrderNumber(e.Name.LocalName));

                var result = new List<int>();
                foreach (var element in orderElements)
                {
                    var valueElement = element.Element("data")?.Element("value");
                    // "none", non-numeric values and ids of 0 or less are skipped, so the list
                    // holds only real application ids in slot order.
                    if (valueElement != null && 
                        int.TryParse(valueElement.Value, out int appId) && 
                        appId > 0)
                    {
                        result.Add(appId);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failed to get display order", ex);
            }
        }

        /// <summary>
        /// Finds an available order position for a new application.
        /// </summary>
        private XElement GetNextAvailableOrderElement(XElement displayOrder)
        {
            var orderElements = displayOrder.Elements()
                .Where(e => e.Name.LocalName.StartsWith("order"))
                .OrderBy(e => ExtractOrderNumber(e.Name.LocalName));

            foreach (var element in orderElements)
            {
                var valueElement = element.Element("data")?.Element("value");
                // The first slot by number whose value is exactly "none" is chosen. An empty value
                // does not count as free.
                if (valueElement != null && valueElement.Value == "none")
                {
                    return element;
                }
            }

            // No free position available
            return null;
        }

        /// <summary>
        /// Compacts the display order by moving all empty positions to the end.
        /// </summary>
        /// <param name="displayOrder">The display order element.</param>
        private void CompactDisplayOrder(XElement displayOrder)
        {
            var orderElements = displayOrder.Elements()
                .Where(e => e.Name.LocalName.StartsWith("order"))
                .OrderBy(e => ExtractOrderNumber(e.Name.LocalName))
                .ToList();

            // Collect all non-empty application IDs
            var nonEmptyValues = new List<string>();
            foreach (var element in orderElements)
            {
                var valueElement = element.Element("data")?.Element("value");
                // Any value other than "none", even an empty one, counts as taken and is kept.
                if (valueElement != null && valueElement.Value != "none")
                {
                    nonEmptyValues.Add(valueElement.Value);
                }
            }

            // Set values in order, with "none" for remaining positions
            for (int i = 0; i < orderElements.Count; i++)
            {
                var valueElement = orderElements[i].Element("data")?.Element("value");
                if (valueElement != null)
                {
                    // Taken values shift forward in their existing order. For example, [5, none,
                    // 3] becomes [5, 3, none].
                    valueElement.Value = i < nonEmptyValues.Count ? nonEmptyValues[i] : "none";
                }
            }
        }

        /// <summary>
        /// Extracts the order number from an element name like "order1", "order2", etc.
        /// </summary>
        private int ExtractOrderNumber(string orderElementName)
        {
            if (orderElementName.StartsWith("order") && 
                int.TryParse(orderElementName.Substring(5), out int orderNumber))
            {
                return orderNumber;
            }
            // Names without a numeric suffix sort after all numbered slots.
            return int.MaxValue; // For sorting purposes
        }

        #endregion
    }

    /// <summary>
    /// Model class representing a Sharp MFP application.
    /// </summary>
    class ApplicationModel
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string UiAddress { get; set; }
        public int Timeout { get; set; }
        public bool CustomImage { get; set; }
        public string Type { get; set; }
        public string Platform { get; set; }
        public int SizeX { get; set; }
        public int SizeY { get; set; }
        public int CustomIcon { get; set; }
        public string EmbeddedApp { get; set; }
        public string BrowserMode { get; set; }
        public string DataSize { get; set; }
        public string BundleId { get; set; }
        public string BundleIdEncoding { get; set; } = "encrypted2";

        public override string ToString()
        {
            return $"App {Id}: {DisplayName}";
        }
    }
}
