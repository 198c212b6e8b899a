/*
 * Wraps System.Resources.ResourceManager so that GetString and GetObject look names up in the
 * UICulture given at construction, and turns an error id into description, reason and solution
 * texts.
 */
using System;
using System.Reflection;
using System.Globalization;



namespace EvoInstrument
{
    public class ResourceManager
	{
		/// <summary>
		/// Access to the resource manager
		/// </summary>
		public System.Resources.ResourceManager rm;

		public CultureInfo UICulture;
        
        public ResourceManager(CultureInfo p_UICulture, string p_baseName, Assembly p_assembly)
		{
			this.UICulture = p_UICulture;
			rm = new System.Resources.ResourceManager(p_baseName,p_assembly);
		}

		public ResourceManager(CultureInfo p_UICulture, Type p_type)
		{
			this.UICulture = p_UICulture;
			rm = new System.Resources.ResourceManager(p_type);
		}

		public string GetString(string p_name)
		{
			string result = rm.GetString(p_name, this.UICulture);
			return result;
		}

		public Object GetObject(string p_name)
		{
			return(rm.GetObject(p_name, UICulture));
		}

		/// <summary>
		/// For a non-empty id the description falls back from the resource text to
		/// pDescriptionDefault, then to the id itself, so it is never null or empty. Reason and
		/// Solution come from id + "_Reason" and id + "_Solution" in the current UI culture, not
		/// UICulture, and are null if missing. A null or empty id gives "" and two nulls.
		/// </summary>
		public void GetErrorTexts(string pErrorId, string pDescriptionDefault ,
			ref string pDescription, ref string pReason, ref string pSolution)
		{
			if(pErrorId != null && pErrorId != "")
			{
				pDescription = GetString(pErrorId);
				if(pDescription == null || pDescription == "")
				{
					if(pDescriptionDefault != null && pDescriptionDefault != "")
					{
						pDescription = pDescriptionDefault;
					}
					else
					{
						pDescription = pErrorId;
					}
				}
				pReason = rm.GetString(pErrorId + "_Reason");
				pSolution = rm.GetString(pErrorId + "_Solution");
			}
			else
			{
				pDescription = "";
				pReason = null;
				pSolution = null;
			}
		}

	}
}
