using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using EvoInstrument;
using FACTSDatabase;
using Garlario.ErrorHandling;
using Garlario.Utils.CheckSums;
using MessageBoxButtons = Garlario.ErrorHandling.MessageBoxButtons;
using MessageBoxDefaultButton = Garlario.ErrorHandling.MessageBoxDefaultButton;

namespace EvoInstrument
{
	/// <summary>
	/// Summary description for DatabaseRegister.
	/// </summary>
	/// 
	public class DatabaseRegister
	{
		//constants
		private const string GL_NONE = "<none>";
		//global variables
		private string iniFileName = "";
		private string moduleName = "";
		private string callName = "";
		private
			FACTSDatabase.System mySystem;
		private
			Cookie myCookie;
		private Instrument Instr;

		public
			DatabaseRegister(string filename, FACTSDatabase.System system, Instrument instr)
		{
			iniFileName = filename;
			mySystem = system;
			Instr = instr;
			// moduleName and callName come from the [Module] section; callName selects the macros
			// that are deleted or compared.
			moduleName = IniFile.IniReadValue("Module", "Module", iniFileName);
			callName = IniFile.IniReadValue("Module", "CallName", iniFileName);
		}
		/// <summary>
		/// All overloads report with fatal execution severity through the instrument's error
		/// handler.
		/// </summary>
		private void OnError(string errorID, string p_description, object[] descriptionParams, uint helpID)
		{
			this.OnError(errorID, p_description, descriptionParams, null, null, helpID, "", "", LinkType.NOLINK, "", "", LinkType.NOLINK, (BuiltInIcons.WARNING).ToString(), MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
		}
		private void OnError(string errorID, string p_description, object[] descriptionParams, object[] reasonParams, object[] solutionParams, uint helpID)
		{
			this.OnError(errorID, p_description, descriptionParams, reasonParams, solutionParams, helpID, "", "", LinkType.NOLINK, "", "", LinkType.NOLINK, (BuiltInIcons.WARNING).ToString(), MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
		}
		private void OnError(string errorID, string p_description, object[] descriptionParams, object[] reasonParams, object[] solutionParams, uint helpID, string pLinkLabel1, string pLinkDestination1, LinkType pLinktype1, string linkLabel2, string pLinkDestination2, LinkType pLinktype2)
		{
			this.OnError(errorID, p_description, descriptionParams, reasonParams, solutionParams, helpID, pLinkLabel1, pLinkDestination1, pLinktype1, linkLabel2, pLinkDestination2, pLinktype2, (BuiltInIcons.WARNING).ToString(), MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
		}
		private void OnError(string errorID, 
			string p_description, 
			object[] descriptionParams, 
			object[] reasonParams, 
			object[] solutionParams, 
			uint helpID, 
			string pLinkLabel1, 
			string pLinkDestination1, 
			LinkType pLinktype1, 
			string pLinkLabel2, 
			string pLinkDestination2, 
			LinkType pLinktype2, 
			string icon, 
			MessageBoxButtons buttons, 
			MessageBoxDefaultButton defaultButton
			)
		{

			Instr.OnErrorHandler(errorID,
				p_description,
				descriptionParams,
				reasonParams,
				solutionParams,
				ErrorState.ERROR_FATAL_EXECUTION,
				"",
				"",
				"",
				0,
				"",
				helpID,
				pLinkLabel1,
				pLinkDestination1,
				pLinktype1,
				pLinkLabel2,
				pLinkDestination2,
				pLinktype2);
		}
		/// <summary>
		/// Creates the configured variable slots of a given class
		/// </summary>
		/// <param name="classSection">the INI-file section of the given class</param>
		/// <param name="p_Class">the class in the database</param>
		private void CreateNewSlots(string classSection, Class p_Class)
		{
			string strItem;
			string strValue;
			int nCount = 1;
			// The scan stops at the first missing or empty SlotN key, so Slot1, Slot2, ... must be
			// numbered without gaps.
			do //for all slots of this class
			{
				strItem = string.Format("{0}{1}", "Slot", nCount++);
				strValue = IniFile.IniReadValue(classSection, strItem, iniFileName);
				if (strValue.Length != 0) //get slot declaration (Name:Type:Value)
				{
					char[] charsep = {':'}; 
					// The limit of 3 keeps any further colons in the value, e.g. "Pos:int:1:2"
					// gives name "Pos", type "int", value "1:2".
					string[] strDeclaration = strValue.Split(charsep, 3);
					if (strDeclaration[0].Length != 0 &&
						strDeclaration[1].Length != 0 &&
						strDeclaration[2].Length != 0
						)
					{
						//check if slot already exists
						bool exists = false;
						// An existing slot of the same name is reused with its current type, and
						// its value is overwritten from the INI file on every registration.
						int cnt = p_Class.SlotCount;
						Slot slot = null;
						for (int n = 0; n < cnt; n++)
						{
							slot = p_Class.get_Slot(n);
							if (string.Compare(slot.Name, strDeclaration[0]) == 0)
							{
								exists = true;
								break;
							}
						}
						if (!exists)
						{
							slot = p_Class.AddSlot(myCookie,strDeclaration[0],strDeclaration[1]);
						}
						// persist slot definition
						if (slot != null)
						{
							slot.SetValue(myCookie, strDeclaration[2]);
						}						
					}
				}
			} while (strValue.Length != 0);
		}
		/// <summary>
		/// Register the new classes in the database
		/// </summary>
		private void RegisterClasses()
		{
			string strClassName = "";
			string strParentClass;
			int nCount = 1;
			Class newClass = null;
			Classes myClasses = null;
			do // for all classes to register in database
			{
				string strClassSection = string.Format("{0}{1}", "Class", nCount++);
				strClassName = IniFile.IniReadValue(strClassSection, "Name", iniFileName);
				strParentClass = IniFile.IniReadValue(strClassSection, "Parent", iniFileName);
				if (strClassName.Length != 0 && strParentClass.Length != 0) //only classes with parent handled
				{
					bool bParentClassIsNone = false;
					if (string.Compare(strParentClass, GL_NONE) == 0)
					{
						bParentClassIsNone = true;
						// Null stands for "no parent" in the database calls; it is set back to
						// GL_NONE at the end so the loop condition still sees a non-empty parent.
						strParentClass = null;
					}
					// create entries in database
					// test for existance
					try
					{
						// The class list is fetched before get_Class so that, when get_Class
						// throws for an unknown class, myClasses is already set for the Add below.
						myClasses = mySystem.get_Classes("",0);
						newClass = mySystem.get_Class(strClassName);

						// check for same parent class,simply save slots definitions, else error message
						if (string.Compare(newClass.ParentClassName, strParentClass) != 0)
						{
							// error message, if same class name but different parent
							OnError("EVO_DRV_007_018", 
								"Module {0} kann die Klasse {1} nicht in die Datenbank einfügen.\nDie Klasse existiert bereits mit einer anderen Basisklasse.", 
								new object[]{moduleName,strClassName}, 
								721420568);
						}

						// update slots 
						try
						{
							newClass.LockObject(myCookie);
							CreateNewSlots(strClassSection, newClass);
							newClass.Save(myCookie);
							newClass.UnlockObject(myCookie);
						}
						catch (System.Runtime.InteropServices.COMException exc)
						{
							OnError("EVO_DRV_007_017", 
								"Modul {0} kann die Änderungen der Klasse {1} nicht speichern.", 
								new object[]{moduleName,strClassName}, 
								721420567);
							// The class is unlocked only when it is still locked, because the
							// exception may have been raised before LockObject succeeded.
							if (newClass.Locked)
							{
								newClass.UnlockObject(myCookie);
							}
						}
						// An existing class is never re-added; only its slots are refreshed.
						continue;
					}		
					catch (System.Runtime.InteropServices.COMException exc)
					{
					}
					// persist
					bool bCreated = false;
					// Up to 5 attempts one second apart, so a locked database can delay each new
					// class by about 5 seconds before the error is reported.
					for (int n = 0; n < 5; n++)
					{
						try
						{							
							newClass = myClasses.Add(myCookie, strClassName, strParentClass);							
							bCreated = true;
						}
						catch (System.Runtime.InteropServices.COMException exc)
						{
						}
						if (bCreated)
						{
							break;
						}
						//wait for one second until the database is unlocked
						Thread.Sleep(1000);
					}
					if (!bCreated)
					{
						OnError("EVO_DRV_007_016", 
							"Module {0} is unable to insert class {1} into database.", 
							new object[]{moduleName,strClassName}, 
							721420566);
						// Skips slot creation because newClass does not hold the requested class.
						continue;
					}
					try
					{
						newClass.LockObject(myCookie);
						CreateNewSlots(strClassSection, newClass);
						newClass.Save(myCookie);
						newClass.UnlockObject(myCookie);
					}
					catch (System.Runtime.InteropServices.COMException exc)
					{
						OnError("EVO_DRV_007_015", 
							"Module {0} is unable to save new class {1}.", 
							new object[]{moduleName,strClassName}, 
							721420565);
						if (newClass.Locked)
						{
							newClass.UnlockObject(myCookie);
						}
					}
					if (bParentClassIsNone)
					{
						strParentClass = GL_NONE;
					}
				}
			} while (strClassName.Length != 0 && (strParentClass == null || strParentClass.Length != 0));
		}
		/// <summary>
		/// Creates module with given name if not existing
		/// </summary>
		/// <returns>true on success, else false</returns>
		private bool CreateModule()
		{
			bool exists = false;
			Modules modules = null;
			try
			{
				// check for existing module
				modules = mySystem.Modules;
				// The module name comparison is case-sensitive.
				foreach (Module mod in modules)
				{
					if (mod.Name == moduleName)
					{
						exists = true;
						break;
					}
				}
			}
			catch (System.Runtime.InteropServices.COMException exc)
			{
			}
			// create module if not exists
			if (!exists)
			{
				// create module entry in database
				try
				{
					// If reading the module list failed, modules is null and Add fails, which is
					// reported as a registration error.
					Module newModule = modules.Add(myCookie, moduleName);
					newModule.LockObject(myCookie);
					newModule.Save(myCookie);
					newModule.UnlockObject(myCookie);
				}
				catch (System.Runtime.InteropServices.COMException exc)
				{
					OnError("EVO_DRV_007_014", 
						"Cannot register module {0} in database", 
						new object[]{moduleName}, 
						721420564);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Register the configured methods in the database
		/// </summary>
		/// <returns>true on success, else false</returns>
		private bool RegisterMacros()
		{
			int deletMacros = IniFile.IniReadIntValue("Module", "DeleteMacros", 0, iniFileName);
			if (deletMacros == 1) //delete all macros in database
			{
				DeleteAllMacros();
				// The flag is reset so that the next start compares macros instead of deleting
				// them all again.
				IniFile.IniWriteValue("Module","DeleteMacros","0",iniFileName);
				// persist cheksum and ini file
				IChecksum checksum = new CheckSumFacts(iniFileName);
				// The checksum is patched after the write, otherwise the changed file would fail
				// the checksum check at the next start.
				checksum.PatchFile();	
			}
			else // compare entries in ini with database
			{
				// Runs before the registration loop, so macros dropped from the INI file are
				// removed before the listed ones are added.
				DeleteUnWantedMacros();
			}
			int nCount = 1;
			bool _bError = false;
			string strMethodName = "";
			do
			{
				string strItem = string.Format("macro{0}", nCount++);
				strMethodName = IniFile.IniReadValue("Macros", strItem, iniFileName);
				if (strMethodName.Length != 0) //macro names available
				{
					// create macro entries only, if not existing in the database!
					bool exists = false;
					try
					{
						Macro macro = mySystem.get_Macro(strMethodName);
						exists = true;
						Module macroModule = macro.Module;
						// A macro of the same name owned by another module is an error and ends
						// the registration loop after this entry.
						if (string.Compare(macroModule.Name, moduleName) != 0)
						{
							OnError("EVO_DRV_007_013", 
								"Error while registering macro: {0}", 
								new object[]{strMethodName}, 
								721420563);
							_bError = true;
						}
					}
					catch (System.Runtime.InteropServices.COMException exc)
					{
					}
					if (!exists) // macro not exist, create it
					{
						// get macro declaration
						string strDecl = IniFile.IniReadValue("Parameter", strMethodName, iniFileName);
						RegisterMacro(strMethodName, strDecl);
					}
					// Load and free actions are checked for every listed macro, whether it existed
					// already or was just created.
					RegisterLoadFree(strMethodName);
				}
			}
			while (strMethodName.Length != 0 && !_bError);
			// False only when a macro name belongs to another module.
			return !_bError;
		}
		/// <summary>
		/// Create new macro entry with the given name and declaration
		/// </summary>
		/// <param name="macroName">the Name of the macro</param>
		/// <param name="declaration">the declaration of the macro (comamnd statement itself)</param>
		private void RegisterMacro(string macroName, string declaration)
		{
			try
			{
				Macros macros = mySystem.get_Macros("");
				// time in seconds
				int tme = Utility.GetDauer(declaration);
				Macro macro = macros.Add(myCookie, macroName, tme, moduleName);
				macro.LockObject(myCookie);
				int nParameterCount = Utility.GetParameterCount(declaration);
				string strParTemp = Utility.GetAllParameter(declaration);
				for (int n = 1; n <= nParameterCount; n++)
				{
					string strParameter = Utility.GetStringParameter(strParTemp, n);
					// add parameter
					int nPos = strParameter.IndexOf(" ");
					// Each parameter is split at the first space into type and name, e.g. "int
					// Volume" gives type "int" and name "Volume".
					string strPType = strParameter.Substring(0,nPos);
					string strPName = strParameter.Substring(nPos+1,strParameter.Length-nPos-1);
					// The database parameter index is zero-based while n counts from 1.
					macro.AddParameter(myCookie, strPName, strPType, n-1);
				}
				macro.Save(myCookie);
				macro.UnlockObject(myCookie);
			}
			catch (System.Runtime.InteropServices.COMException exc)
			{
				OnError("EVO_DRV_007_012", 
					"Cannot register macro {0} in database", 
					new object[]{macroName}, 
					721420562);
			}		
		}
		/// <summary>
		/// Delete all given macros on the database if permitted
		/// </summary>
		private void DeleteAllMacros()
		{
			try 
			{
				Macros myMacros = mySystem.get_Macros(callName);
				string macroName;
				foreach (Macro macro in myMacros)
				{
					// The name is read before locking and deleting so the error message can still
					// use it.
					macroName = macro.Name;
					macro.LockObject(myCookie);
					// The macro is locked before CanDelete so the check and the delete act on the
					// same locked object.
					if (macro.CanDelete())
					{
						macro.Delete(myCookie);
					}
					else
					{
						OnError("EVO_DRV_007_011", 
							"Cannot delete macro {0} in database", 
							new object[]{macroName}, 
							721420561);
					}
					macro.UnlockObject(myCookie);
				}
			}
			catch (System.Runtime.InteropServices.COMException exc)
			{
				OnError("EVO_DRV_007_010", 
					"Cannot delete Macros in database", 
					null, 
					721420560);
			}		
		}
		/// <summary>
		/// Delete all macros that are registered in the database, but not 
		/// configured in the INI file
		/// </summary>
		private void DeleteUnWantedMacros()
		{
			ArrayList altMethods = new ArrayList();
			int nCount = 1;
			string strMethodName = "";
			// collect method names in the ini file
			do
			{
				string strItem = string.Format("macro{0}", nCount++);
				strMethodName = IniFile.IniReadValue("Macros", strItem, iniFileName);
				if (strMethodName.Length != 0) //macro names available
				{
					altMethods.Add(strMethodName);
				}
			} while (strMethodName.Length != 0);

			// remove macro from database if not in the ini file
			try
			{
				Macros myMacros = mySystem.get_Macros(callName);
				foreach (Macro macro in myMacros)
				{
					bool keep = true;
					foreach (string methodName in altMethods)
					{
						// The comparison ignores case, so "Aspirate" in the INI file matches
						// "ASPIRATE" in the database.
						if (string.Compare(methodName, macro.Name, true) == 0)
						{
							keep = false;
							break;
						}
					}
					// keep is true only when the macro is not listed in the INI file; those macros
					// are the ones deleted.
					if (keep)
					{
						macro.LockObject(myCookie);
						if (macro.CanDelete())
						{
							macro.Delete(myCookie);
						}
						else
						{
							OnError("EVO_DRV_007_020", 
								"Cannot delete macro {0} in database", 
								new object[]{macro.Name}, 
								721420576);
						}
						macro.UnlockObject(myCookie);
					}
				}
			}
			catch (System.Runtime.InteropServices.COMException exc)
			{
				OnError("EVO_DRV_007_021", 
					"Cannot delete macros in database", 
					null, 
					721420577);
			}
		}
		/// <summary>
		/// Register the load and free actions for the given macro
		/// </summary>
		/// <param name="macroName">the name of the macro</param>
		private void RegisterLoadFree(string macroName)
		{
			RegisterLoadFree(macroName, "LoadActions");
			RegisterLoadFree(macroName, "FreeActions");
		}
		/// <summary>
		/// Check if macros declared in Load/Free actions are registered in database
		/// </summary>
		/// <param name="macroName">the name of the macro</param>
		/// <param name="section">the INI file section LoadActions or FreeActions</param>
		private void RegisterLoadFree(string macroName, string section)
		{
			int nCount = 1;
			string strlac = "";
			// load and free actions do not need parameters. So only the macroname is needed
			// macroname cannot be verified easily, parameter not checked.
			// collect load action names for each macro defined
			do
			{
				// Keys have the form "<macro>#1", "<macro>#2", ... and the scan stops at the first
				// missing number.
				string strItem = string.Format("{0}#{1}", macroName, nCount++);
				strlac = IniFile.IniReadValue(section, strItem, iniFileName);
				if (strlac.Length != 0) //Load/Free action entries available
				{
					string strAction = Utility.GetMacro(strlac);
					try
					{
						// The lookup only tests existence; a failing lookup means the action macro
						// is not registered.
						Macro macro = mySystem.get_Macro(strAction);
					}
					catch (System.Runtime.InteropServices.COMException exc)
					{
						OnError("EVO_DRV_007_009", 
							"The macro {0} is required as a {1} from module {2} but not registered in the database!",
							new object[] {strAction, section, moduleName},721420553);
					}
				}
			} while (strlac.Length != 0);
		}
		/// <summary>
		/// Check if required classes and data types are known in the database
		/// </summary>
		/// <returns>true on success, else false</returns>
		private bool CheckDataTypes()
		{
			bool exists;
			string strType;
			int nCount = 1;
			do
			{
				// The flag is reset for each entry so that one found type does not carry over to
				// the next.
				exists = false;
				string strItem = string.Format("type{0}", nCount++);
				strType = IniFile.IniReadValue("Types", strItem, iniFileName);
				if (strType.Length != 0) //type definition available
				{
					try
					{
						// A required type may be either a class or a built-in data type; classes
						// are tried first.
						Class cType = mySystem.get_Class(strType);
						exists = true;
					}
					catch (System.Runtime.InteropServices.COMException exc)
					{
					}
					if (!exists)
					{
						try
						{
							Datatypes types = mySystem.Datatypes;
							foreach (Datatype typ in types)
							{
								if (strType == typ.Name)
								{
									exists = true;
									break;
								}
							}
						}
						catch (System.Runtime.InteropServices.COMException exc)
						{
						}
						if (!exists)
						{
							OnError("EVO_DRV_007_008", 
								"The module {0} requires the class/datatype {1}, which is not registered in the database.",
								new object[] {moduleName,strType},721420552);
						}
					}
				}
				else
				{
					// Reaching the end of the list counts as success, so the method returns true
					// when every listed type was found.
					exists = true;
				}
			} while (strType.Length != 0 && exists != false);
			return exists;
		}
		/// <summary>
		/// Register the variables as configured
		/// </summary>
		private void RegisterVariables()
		{
			Instance instanz = null;
			Instances instances = null;
			string strVariableName = "";
			string strType = "";
			string strValue = "";
			string strSlot = "";
			int nCount = 1;
			do //for all variables in ini file
			{
				string strItem = string.Format("Variable{0}", nCount++);
				strVariableName = IniFile.IniReadValue(strItem, "Name", iniFileName);
				strType = IniFile.IniReadValue(strItem, "Type", iniFileName);
				if (strVariableName.Length != 0 && strType.Length != 0) //only variables with name and type handled
				{
					// create entries in database
					bool exists = false;
					try
					{
						instances = mySystem.get_Instances("",0,null);
						instanz = mySystem.get_Instance(strVariableName);
						if (string.Compare(instanz.ParentClassName, strType) != 0)
						{
							OnError("EVO_DRV_007_007", 
								"The module {0} requires the database variable {1} of type {2}.",
								new object[] {moduleName,strVariableName, strType},721420551);
							// continue jumps to the loop condition, which is still true for this
							// entry, so the next Variable section is read.
							continue;
						}
						else
						{
							exists = true;
						}
					}		
					catch (System.Runtime.InteropServices.COMException exc)
					{
					}
					// instances stays null if the instance list could not be read, and then no
					// variable is added.
					if (instances != null && !exists)
					{
						try
						{
							instanz = instances.Add(myCookie, strVariableName, strType);
						}
						catch (System.Runtime.InteropServices.COMException exc)
						{
							OnError("EVO_DRV_007_006", 
								"The module {0} is unable to add the database variable {1} of type {2}.",
								new object[] {moduleName,strVariableName, strType},721420550);
							continue;
						}
						instanz.LockObject(myCookie);
						// The slots come from the variable's type; the INI section supplies values
						// by slot name, and slots without an entry keep their defaults.
						int cnt = instanz.SlotCount;	//the number of slots in instance
						for (int n = 0; n < cnt; n++)//for all available slots
						{
							try
							{
								Slot slot = instanz.get_Slot(n);
								strSlot = slot.Name;
								strValue = IniFile.IniReadValue(strItem, strSlot, iniFileName);
								if (strValue.Length != 0) //entry in ini file
								{
									slot.SetValue(myCookie, strValue);
								}
							}
							catch (System.Runtime.InteropServices.COMException exc)
							{
								// A failing slot is reported and the remaining slots are still set
								// and saved.
								OnError("EVO_DRV_007_005", 
									"The module {0} is unable to set the database slot {1} of the variable {2} to value {3}.",
									new object[] {moduleName, strSlot, strVariableName, strValue},721420549);
							}
						}
						instanz.Save(myCookie);
						instanz.UnlockObject(myCookie);
					}
				}
			} while (strVariableName.Length != 0 && strType.Length != 0);//until all optionally defined variables not handled
		}
		/// <summary>
		/// Read the system user ID
		/// </summary>
		/// <returns>id of system user on success, else -1</returns>
		private int GetSystemUserID()
		{
			// -1 is returned when there is no system or the logon fails.
			int user_id = -1;
			if (mySystem != null)
			{
				try
				{
					// System user necessary for installing tables needing authorization
					User sys_user = mySystem.Logon("System", Utility.GetSystemPassword(), 0);
					user_id=sys_user.ID;
				}
				catch (System.Runtime.InteropServices.COMException exc)
				{
					OnError("EVO_DRV_007_004", 
						"Cannot logon system user.", 
						null, 
						721420548);
				}
			}
			return user_id;

		}
		/// <summary>
		/// Register the new classes and datatypes in the database
		/// </summary>
		public void DoRegistration()
		{
			//check the checksum value
			IChecksum checksum = new CheckSumFacts(iniFileName);
			// Nothing is written to the database when the checksum of the INI file does not match.
			if (!checksum.CheckSumOk())
			{
				OnError("EVO_DRV_007_001", 
					"{0} is invalid. " +
					"Database registration failed, protocols cannot be executed. " +
					"Please validate file by opening Configure and make sure it is not read-only.",
					new object[] {iniFileName},721420545);
				return;
			}
			int user_id;
			try
			{
				user_id = GetSystemUserID();
				// The cookie is required by every Lock, Save, Add and Delete call below, so it
				// must be obtained before any registration step.
				myCookie = mySystem.GetLockCookie(user_id);
			}
			catch (Exception e)
			{
				MessageBox.Show(Instrument.resManager.GetString("ERR_DatabaseRegister2") + e.Message, callName);
			}
			// register classes						(optional)
			try
			{
				// Each step has its own handler, so a failing step is shown in a message box and
				// the following steps still run.
				RegisterClasses();
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Instrument.resManager.GetString("ERR_DatabaseRegister3"), "RegisterClasses()"), callName);
			}
			// register variables
			try
			{
				// Variables are registered after classes so that variable types defined by this
				// module already exist.
				RegisterVariables();
			}
			catch (Exception e)
			{
				MessageBox.Show(string.Format(Instrument.resManager.GetString("ERR_DatabaseRegister3"), "RegisterVariables()"), callName);
			}
			// create module if not exists	(optional)
			try
			{
				// The module entry must exist before macros are added with moduleName; when it
				// cannot be created, the remaining steps are skipped.
				if (moduleName.Length != 0 && !CreateModule())//create database module if name specified in init-file
					return;
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Instrument.resManager.GetString("ERR_DatabaseRegister3"), "CreateModule()"), callName);
			}
			// check if data types are known
			try
			{
				// Macros are registered only when all required types exist.
				if (!CheckDataTypes())
					return;
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Instrument.resManager.GetString("ERR_DatabaseRegister3"), "CheckDataTypes()"), callName);
			}
			// register Macros
			try
			{
				RegisterMacros();
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Instrument.resManager.GetString("ERR_DatabaseRegister3"), "RegisterMacros()"), callName);
			}
		}
	}
}
