using System;

namespace Garlario.TELDARA.Shared.Parameters
{
    //**************************************************
    // . new software are defiuned here
    //NOTE: 
    //   o The enum params name MUST BE THE SAME AS the def. in (Garlario.Evo.Services.Exe.EnumParamDef)
    //     The service/API handles ONLY childs of EvoSwArgs
    //
    [Serializable()]
    public abstract class EvoSwArgs
    {
        /// <summary>
        /// The member names are matched by name on the service side, so renaming one breaks that
        /// match.
        /// </summary>
        public enum AccessMode
        {
            Unknown,
            Exclusive,
            Shared
        }
        //****************************************
        protected AccessMode _mode = AccessMode.Shared;
        public AccessMode EvoSwAcessMode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        //************************************
        // new/implement a class based in this ne and add the paramsyou need
        public EvoSwArgs()
        {}//..ctor
        //name oif commandline args ordered to iMake
        public abstract string GetCommandlineString(string userName, string userPassword);
        //name of the sofete to be started and used by iMake/users
        public abstract string GetSoftwareName();
    }
}
