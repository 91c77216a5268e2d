using System;
using System.Globalization;
using System.Text;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Dravelin.Shared.Utils {
	public static class Translator {
        #region Static variables

        /// <summary>
        /// The culture is captured once, when Translator is first used. Later changes to the thread
        /// culture have no effect unless this property is set. The value is shared by all threads.
        /// </summary>
        private static CultureInfo cultureInfo = CultureInfo.CurrentCulture;

        public static CultureInfo CultureInfo
        {
            get { return Translator.cultureInfo; }
            set { Translator.cultureInfo = value; }
        }
        #endregion
        #region Private methods

		/// <summary>
		/// Vraci resource manager pro aktualni assembly a Strings resource
		/// </summary>
		private static ResourceManager GetResourceManager(Assembly assembly) {
      // The base name is the default namespace plus ".Properties.Strings". A new ResourceManager
      // is built on every lookup.
      return new ResourceManager(InvApplication.GetDefaultNamespace(assembly) + ".Properties.Strings", assembly);
		}

    //------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------
    internal static string GetString(Assembly assembly, string key) {
      // GetString returns null when the key is absent in every culture in the fallback chain,
      // which is turned into an ArgumentException here.
      string ret = GetResourceManager(assembly).GetString(key, CultureInfo);
      if (ret == null) {
        throw new ArgumentException("No translation found for key [" + key + "].", "key");
      }

      return ret;
    }

		#endregion

		#region Public methods

		/// <summary>
		/// Vraci prelozeny retezec z Strings.resx podle zadaneho klice
		/// </summary>
		/// <param name="key">Klic do Strings.resx, pod kterym je prelozeny retezec ulozen</param>
		/// <returns>Prelozeny retezec; pokud prelozeni pro zadany klic neexistuje, vyhodi ArgumentException</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetString(string key) {
      // NoInlining keeps this method as its own stack frame, so GetCallingAssembly reports the
      // assembly that called GetString.
      return GetString(Assembly.GetCallingAssembly(), key);
		}

    //------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------
    public static string GetString(Type type, string key) {
      // The type name has no namespace. For example, type OrderForm with key "Title" looks up
      // "OrderForm_Title" in the type's own assembly.
      return GetString(type.Assembly, type.Name + "_" + key);
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public static string GetString(object obj, string key) {
      return GetString(obj.GetType().Assembly, obj.GetType().Name + "_" + key);
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public static string GetString(Enum enumeration) {
			// The enum value's name becomes the key suffix. For example, enum Mode with value Fast
			// looks up "Mode_Fast".
			return GetString(enumeration.GetType(), enumeration.ToString());
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetFormattedString(string key, params object[] args) {
			StringBuilder sb = new StringBuilder();
            // Placeholders in the translated text must match the args count, or AppendFormat
            // throws FormatException. As in GetString(string), the key is looked up in the
            // calling assembly.
            return sb.AppendFormat(CultureInfo, GetString(Assembly.GetCallingAssembly(), key), args).ToString();
		}
		#endregion
	}
}
