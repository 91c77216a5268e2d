using System;

namespace Dravelin.Galactica.Server.Projects
{
	/// <summary>
	/// Settings for optimization process.
	/// </summary>
	[Serializable]
	public class OptimizationSettings: IOptimizationSettings
	{
		/// <summary>
		/// Number of optimization types.
		/// </summary>
		public static int OptimizationTypeCount = 2;

		/// <summary>
		/// Index of pagefile settings.
		/// </summary>
		public static int PagefileSettingsIndex = 18;

		/// <summary>
		/// Index of junk files settings.
		/// </summary>
		public static int JunkFilesSettingsIndex = 19;

		/// <summary>
		/// Root section.
		/// </summary>
		public static string RootSection = "Settings";

		/// <summary>
		/// Options groups
		/// </summary>
		public static string[] SettingsGroupSections = new string[] { "Common", "Vista" }; 

		/// <summary>
		/// Sections names in settings file.
		/// </summary>
		public static string[][] SettingsSections = new string[][] 
			{
				new string[]
				{
					"Services",
					"Performance",
					"PerformaceCounters",
					"LastAccessTime",
					"SystemFileCache",
					"LogFiles",
					"SharePoint",
					"MSSQL",
					"Autorecover",
					"GamesAndAccessories",
					"InstallerFolders",
					"InternetFiles",
					"Help",
					"ServicePackCache",
					"UpdateFolders",
					"Profiles",
					"SystemVolumeInformation",
					"RecycleBin",
					"Pagefile",
					"JunkFiles",
					"Other"
				},
				new string[]
				{
					"DriverStore",
					"Speech",
					"WinSAT",
					"Wallpapers",
					"WinSxS"
				}
			};

		/// <summary>
		/// Junk file mask section.
		/// </summary>
		public static string JunkFileSection = "JunkFiles";

		/// <summary>
		/// Junk file mask item.
		/// </summary>
		public static string JunkMaskSection = "Mask";

		/// <summary>
		/// Value attribute.
		/// </summary>
		private static string ValueAttribute = "value";

		/// <summary>
		/// 'On' value.
		/// </summary>
		private static string EnabledValue = "1";

		/// <summary>
		/// 'Off' value.
		/// </summary>
		private static string DisabledValue = "0";

		/// <summary>
		///  Enabled attribute of page file settings.
		/// </summary>
		private static string PageFileEnabledAttribute = "enabled";

		/// <summary>
		/// Minimal size attribute of page file settings.
		/// </summary>
		private static string PageFileMinSizeAttribute = "minSize";

		/// <summary>
		/// maximum size attribute of page file settings.
		/// </summary>
		private static string PageFileMaxSizeAttribute = "maxSize";

		/// <summary>
		/// Default junk file masks.
		/// </summary>
		public static string[] DefaultJunkFiles = new string[]
			{
				"*.swp",
				"*.$$$",
				"*.___",
				"*.^",
				"*.tmp",
				"*.temp",
				"*.---",
				"*.db$",
				"*.nch",
				"*.pch",
				"*.ncb",
				"*.ilk",
				"*.exp",
				"*.ilc",
				"*.ild",
				"*.ils",
				"*.ilf",
				"*.tds",
				"iebak.dat",
				"ffastun.*",
				"*.sik",
				"*.gid",
				"*.fts",
				"*.ftg",
				"*.err",
				"*.dmp",
				"*.chk",
				"chklist.*",
				"file????._dd",
				"*.diz",
				"scandisk.log",
				"*.prv",
				"*.old",
				"*.bak",
				"*.nu3",
				"system.1st",
				"suhdlog.dat",
				"modemdet.txt",
				"twain???.mtx",
				"thumbs.db",
				"mscreate.dir",
				"*.wri",
				"readme.txt"
			};

		#region Private members

		/// <summary>
		/// Options items
		/// </summary>
		private Mask[] settings = new Mask[OptimizationTypeCount];

		/// <summary>
		/// Page file settings.
		/// </summary>
		private PagefileSettings pagefile;

		/// <summary>
		/// Junk file masks list.
		/// </summary>
		private System.Collections.ArrayList junkMasks = new System.Collections.ArrayList();

		#endregion

		#region Properties & methods

		/// <summary>
		/// Reports whether the flag at position flag within group maskIndex is set; maskIndex must
		/// be below OptimizationTypeCount or the array index throws.
		/// </summary>
		public bool OperationEnabled(int maskIndex, byte flag)
		{
			return this.settings[maskIndex].FlagEnabled(flag);
		}

		public void SetOperationEnabled(int maskIndex, byte flag, bool value)
		{
			this.settings[maskIndex].SetFlagEnabled(flag, value);
		}

		/// <summary>
		/// True only when every flag of every group's sections is set; setting it turns them all on
		/// or off together, leaving the bits above them clear.
		/// </summary>
		internal bool AllEnabled
		{
			get
			{
				for (int i = 0; i < OptimizationTypeCount; i++)
				{
					if (!this.settings[i].AllFlagsEnabled(SettingsSections[i].Length))
						return false;
				}
				return true;
			}
			set
			{
				for (int i = 0; i < OptimizationTypeCount; i++)
					this.settings[i].SetAllFlags(value, SettingsSections[i].Length);
			}
		}

		public PagefileSettings Pagefile
		{
			get
			{
				return this.pagefile;
			}
			set
			{
				this.pagefile = value;
			}
		}

		public System.Collections.ArrayList JunkFileMasks
		{
			get
			{
				return junkMasks;
			}
		}

		/// <summary>
		/// True only when the mask list matches DefaultJunkFiles item for item in the same order;
		/// the same masks in another order count as not default.
		/// </summary>
		public bool JunkFilesDefault
		{
			get
			{
				if (junkMasks.Count == DefaultJunkFiles.Length)
				{
					int length = junkMasks.Count;
					for (int i = 0; i < length; i++)
					{
						if ((String)junkMasks[i] != DefaultJunkFiles[i])
							return false;
					}
					return true;
				}
				else
					return false;
			}
		}

		/// <summary>
		/// Reloads the defaults only when the list differs, so an already default list is left
		/// untouched.
		/// </summary>
		public void SetJunkFilesDefault()
		{
			if (!JunkFilesDefault)
				LoadDefaultJunkFiles();
		}

		public Boolean Default
		{
			get
			{
				return AllEnabled && JunkFilesDefault && pagefile.Default;
			}
		}

		/// <summary>
		/// Rebuilds the state from an XML file written by SaveTo. Flags whose element is missing
		/// keep their current value, while the junk mask list is always cleared first, so a file
		/// without a JunkFiles section leaves it empty.
		/// </summary>
		public void LoadFrom(string filePath)
		{
			System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;

			// Tracks which section the reader is inside: junkFileSection for masks, maskIndex for
			// a settings group, -1 meaning outside any group.
			bool junkFileSection = false;
			int maskIndex = -1;

			// Clear list of junk files
			junkMasks.Clear();

			System.Xml.XmlReader reader = System.Xml.XmlReader.Create(filePath, settings);
			try
			{
				while (reader.Read())
				{
					// Every start element inside JunkFiles adds its first attribute as a mask,
					// whatever the element is named.
					if (reader.IsStartElement())
					{
						if (junkFileSection)
						{
							// Add new junk file mask
							if (reader.HasAttributes)
								junkMasks.Add(reader[0]); 
						}
						else if (maskIndex != -1)
						{
							// Flag positions follow the order of SettingsSections, so reordering those
							// names changes which bit each saved element sets.
							int flagCount = SettingsSections[maskIndex].Length;
							for(byte BitMaskIndex = 0; BitMaskIndex < flagCount; BitMaskIndex++)
							{
								if(SettingsSections[maskIndex][BitMaskIndex] == reader.Name)
								{
									if (!reader.HasAttributes)
										break;

									// If found pagefile settings section...
									if (BitMaskIndex == PagefileSettingsIndex)
									{
										SetOperationEnabled(maskIndex, BitMaskIndex, reader.GetAttribute(ValueAttribute) == EnabledValue);

										// The copy is changed and written back, which matters if
										// PagefileSettings is a value type.
										PagefileSettings tmp = pagefile;
										tmp.Enabled = reader.GetAttribute(PageFileEnabledAttribute) == EnabledValue;
										if (tmp.Enabled)
										{
											// Sizes are read only when the page file is enabled; a
											// missing or non-numeric size attribute then makes
											// Int32.Parse throw.
											tmp.MinimumSize = Int32.Parse(reader.GetAttribute(PageFileMinSizeAttribute));
											tmp.MaximumSize = Int32.Parse(reader.GetAttribute(PageFileMaxSizeAttribute));
										}
										pagefile = tmp;
										reader.MoveToElement();
										break;
									}

									// For other flags only the first attribute is read, so the value
									// attribute must come first.
									SetOperationEnabled(maskIndex, BitMaskIndex, reader[0] == EnabledValue);
									break;
								}
							}
						}
						else
						{
							if (reader.Name == JunkFileSection)
							{
								// Found junk file section, set flag
								junkFileSection = true;
							}
							else
							{
								// Search for flags section
								for(int sectionCounter = 0; sectionCounter < OptimizationTypeCount; sectionCounter++)
								{
									if(SettingsGroupSections[sectionCounter] == reader.Name)
									{
										maskIndex = sectionCounter;
										break;
									}
								}
							}
						}
					}
					else if (junkFileSection)
					{
						junkFileSection = false;
					}
					else if (maskIndex != -1)
					{
						maskIndex = -1;
					}
				}
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Writes every flag of every group, then the junk masks, under one root element; the
		/// attribute order matches what LoadFrom expects.
		/// </summary>
		public void SaveTo(string filePath)
		{
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "    ";

			System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(filePath, settings);
			writer.WriteStartElement(RootSection);
			for (int i = 0; i < OptimizationTypeCount; i++)
			{
				writer.WriteStartElement(SettingsGroupSections[i]);

				int flagCount = SettingsSections[i].Length;
				for(byte j = 0; j < flagCount; j++)
				{
					writer.WriteStartElement(SettingsSections[i][j]);
					writer.WriteAttributeString(ValueAttribute, OperationEnabled(i, j) ? EnabledValue : DisabledValue);
					// PagefileSettingsIndex (18) applies to each group by position, but only the
					// first group has that many entries, so the extra attributes land on Pagefile
					// only.
					if (j == PagefileSettingsIndex)
					{
						writer.WriteAttributeString(PageFileEnabledAttribute, pagefile.Enabled ? EnabledValue : DisabledValue);
						if (pagefile.Enabled)
						{
							writer.WriteAttributeString(PageFileMinSizeAttribute, pagefile.MinimumSize.ToString());
							writer.WriteAttributeString(PageFileMaxSizeAttribute, pagefile.MaximumSize.ToString());
						}
					}
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
			writer.WriteStartElement(JunkFileSection);
			foreach (string maskItem in junkMasks)
			{
				writer.WriteStartElement(JunkMaskSection);
				writer.WriteAttributeString(ValueAttribute, maskItem);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.Flush();
			writer.Close();
		}

		private void LoadDefaultJunkFiles()
		{
			junkMasks.Clear();
			foreach (string junkFile in DefaultJunkFiles)
				junkMasks.Add(junkFile);
		}
		#endregion

		#region IOptimizationSettings Members

		/// <summary>
		/// The int is cast to byte, so values above 255 wrap: 258 becomes 2.
		/// </summary>
		public void SetOperationEnabled(int maskIndex, int flag, bool value)
		{
			SetOperationEnabled(maskIndex, (byte)flag, value);
		}

		public bool OperationEnabled(int maskIndex, int flag)
		{
			return OperationEnabled(maskIndex, (byte)flag);
		}

		#endregion

		#region IOptimizationSettings Members


		/// <summary>
		/// Restores all flags, the default junk masks and the page file defaults, but only when
		/// Default is false.
		/// </summary>
		public void SetDefault()
		{
			if (!Default)
			{
				AllEnabled = true;
				LoadDefaultJunkFiles();
				pagefile.SetDefault();
			}
		}

		#endregion

		#region IEqualBase<IOptimizationSettings> Members

		/// <summary>
		/// Both junk mask lists must have the same length and each local mask must appear in the
		/// other list, so a different order still compares equal.
		/// </summary>
		public bool EqualTo(IOptimizationSettings obj)
		{
			OptimizationSettings settings = obj as OptimizationSettings;
			if (settings == null)
				return false;
			for(int i = 0; i < OptimizationTypeCount; i++)
				if (!this.settings[i].Equals(settings.settings[i]))
					return false;
			if (junkMasks.Count != settings.junkMasks.Count)
				return false;
			foreach (String str in junkMasks)
				if (!settings.junkMasks.Contains(str))
					return false;
			if (!pagefile.Equals(settings.pagefile))
				return false;

			return true;
		}

		#endregion
	}
}
