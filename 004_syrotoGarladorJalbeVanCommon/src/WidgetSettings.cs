/*
 * Holds a widget's display and stop-point configuration and converts it to and from XML strings or
 * files through XmlSerializing with UTF-8 encoding. The file helpers log failures through the
 * common logger instead of throwing, and a failed load yields null. DefaultSettings builds a
 * fresh, fully populated instance each time it is read. For the server address only
 * ServiceEndpoint is serialized, while ServerHost and ServerPort are computed views over it.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using syroto.Utils;

namespace syroto.Garlador.JalbeVan.Common {
	public class WidgetSettings {

		public string ToXml() {
			return XmlSerializing.SerializeToXml(this, Encoding.UTF8, false, true);
		}
		
		public static WidgetSettings FromXml(string xmlContent) {
			return XmlSerializing.DeserializeFromXml<WidgetSettings>(xmlContent);
		}
		
		/// <summary>
		/// Errors while writing are logged and swallowed, so callers get no signal that the file
		/// was not written.
		/// </summary>
		public void ToXmlFile(string filename) {
			try {
				XmlSerializing.SerializeToXmlFile(this, filename, Encoding.UTF8);
			} catch (Exception e) {
                Logging.CommonLogger.LogError("Unable to load 'WidgetSettings' from XML file: " + e.Message);
			}
		}
		
		/// <summary>
		/// Returns null when reading or deserializing fails, so callers must check the result
		/// before use.
		/// </summary>
		public static WidgetSettings FromXmlFile(string filename) {
			try {
				return XmlSerializing.DeserializeFromXmlFile<WidgetSettings>(filename);
			} catch (Exception e) {
                Logging.CommonLogger.LogError("Unable to load 'WidgetSettings' from XML file: " + e.Message);
			}
			return null;
		}
		
		public DisplaySettings Display {
			get;
			set;
		}
		
		public StopPointSettings StopPoint {
			get;
			set;
		}
		
		public static WidgetSettings DefaultSettings {
			get {
				return new WidgetSettings {
					Display = new DisplaySettings {
						DepartureCount = 11,
						ServiceEndpoint = "127.0.0.1:55555",
						FallbackText1 = "Bitte beachten Sie die ausgehängten Fahrpläne (1)",
						FallbackText2 = "Bitte beachten Sie die ausgehängten Fahrpläne (2)",
						FallbackText3 = "Bitte beachten Sie die ausgehängten Fahrpläne (3)",
						ContentPath = ".\\Content",
					},
					StopPoint = new StopPointSettings {
						Identifier = "telbevo/doku-z",
						Product = string.Empty,
						TimeDelay = 0,
						TimeWindow = 60,
					}
				};
			}
		}
		
		public class DisplaySettings {
			public string Title { get; set; }
			
			public int DepartureCount { get; set; }
			
			public string ServiceEndpoint { get; set; }

            [XmlIgnore]
            public string ServerHost {
				get {
                    return this.ServiceEndpoint.Split(':').First();
				} set {
					this.ServiceEndpoint = value + ":" + this.ServerPort.ToString();
				}
			}
			
			[XmlIgnore]
			public int ServerPort {
				get {
                    return Converting.ConvertTo<int>(this.ServiceEndpoint.Split(':').Last(), 55555);
				} set {
					this.ServiceEndpoint = this.ServerHost + ":" + value;
				}
			}

			public string FallbackText1 { get; set; }
			public string FallbackText2 { get; set; }
			public string FallbackText3 { get; set; }
			
			public string ContentPath { get; set; }
		}
		
		public class StopPointSettings {
			
			/// <summary>
			/// These three values become attributes of the element, and Identifier becomes its text
			/// content.
			/// </summary>
			[XmlAttribute("product")]
			public string Product { get; set; }
			
			[XmlAttribute("delay")]
			public int TimeDelay { get; set; }
			
			[XmlAttribute("timewindow")]
			public int TimeWindow { get; set; }
			
			[XmlText]
			public string Identifier { get; set; }
		}
	}
}
