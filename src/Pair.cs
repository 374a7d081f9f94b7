/*
 * Holds the name and value pairs used to pass command parameters. ExecuteStoredProc and
 * ExecuteQuery cast each item of their parameter list to ParamInfo and copy Name and Value onto a
 * database parameter.
 */
using System;

namespace NHHelper
{
    [Serializable]
    public class Pair
    {
        #region Fields
        private string _name;
        private object _value;
        #endregion

        /// <summary>
        /// Pair构造函数
        /// </summary>
        /// <param name="pname"></param>
        /// <param name="pvalue"></param>
        public Pair(string pname, object pvalue)
        {
            _name = pname;

            _value = pvalue;
        }

        #region Public properties
        public string Name
        { 
            get { return _name; }
            set 
            {
                if (_name != value)
                {
                    _name = value;
                }
            }
        }

        public object Value
        {
            get { return _value; }
            set 
            {
                if (_value != value)
                {
                    _value = value;
                }
            }
        }
        #endregion

    }

    [Serializable]
    public class ParamInfo : Pair
    {
        /// <summary>
        /// Takes the value as a string at construction, though the inherited Value setter still
        /// accepts any object.
        /// </summary>
        public ParamInfo(string pname, string pvalue) : base(pname, pvalue)
        {

        }
    }
}
