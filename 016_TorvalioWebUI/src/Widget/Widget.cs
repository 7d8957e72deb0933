/*
 * Holds a named text snippet whose code may contain "<!--CODE--!>" markers that are replaced by
 * stored parameter values whenever Code is read. A non-null parameter array makes the widget the
 * "Default" type; a null array makes it "Custom" and its code is returned unchanged. SaveConfig
 * writes the enabled flag, type, rendered code and comma-joined parameters to per-store
 * configuration entries whose keys are built from the name. LoadConfig reads those entries back
 * into the same fields.
 */
#region using

using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.WebUI.Widget
{
    public class Widget
    {

        #region Private Method

        private const string _paramterCode = "<!--CODE--!>";
        private string _name;

        /// <summary>
        /// Counts non-overlapping matches by moving past each whole match, so
        /// "a&lt;!--CODE--!&gt;b&lt;!--CODE--!&gt;" gives 2.
        /// </summary>
        private int CountStringOccurrences( string Text, string Pattern )
        {
            int count = 0;
            int i = 0;

            while (( i = Text.IndexOf( Pattern, i ) ) != -1)
            {
                i += Pattern.Length;
                count++;
            }
            return count;
        }

        /// <summary>
        /// Returns true only when the marker count equals the number of parameters. A null Code or
        /// Parameter throws inside the try and so gives false.
        /// </summary>
        private bool CheckCodeWithParameter( string Code, string[] Parameter )
        {
            try
            {
                int CodeParamCount = CountStringOccurrences( Code, _paramterCode );

                if (CodeParamCount == Parameter.Length)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }

        }

        #endregion

        #region Default Property

        private string[] _parameterValue = null;
        private string _code = string.Empty;
        private bool _enabled = false;

        #endregion

        #region Constructor

        public Widget( string Name, string Code, string[] Parameter )
        {
            if (CheckCodeWithParameter( Code, Parameter ) )
            {
                _code = Code;

                _parameterValue = new string[Parameter.Length];
                // The caller's array is copied, so later changes to it do not reach this widget.
                Parameter.CopyTo( _parameterValue, 0 );

                _name = Name;
            }
            else
            {
                throw new Exception( "Widget: Parameters don't match with code" );
            }
        }

        public Widget( string Name, string Code, string Parameter )
        {
            // Normally the parameter should be One-to-One with the <!--CODE--!>
            int ParamCount = CountStringOccurrences( Code, _paramterCode );

            // The default value of every parameter will all be the same, use the Parameter value
            _parameterValue = new string[ParamCount];
            // Every marker gets the same value: code with 3 markers and "0" gives {"0","0","0"}.
            // Code with no markers gets an empty but non-null array, which still counts as the
            // Default type.
            for (int i = 0; i < ParamCount; i++ )
            {
                _parameterValue[i] = Parameter;
            }

            _code = Code;
            _name = Name;
        }

        public Widget( string Name, string CustomCode )
        {
            // With _parameterValue left null, IsDefaultCode is false and Code returns CustomCode
            // as is.
            _code = CustomCode; // _parameterValue will always be 'null' so don't have to set it
            _name = Name;
        }

        public Widget( string Name, Torvalio.Domain.Stores.Store store )
        {
            // The name must be set before LoadConfig, because every configuration key is built
            // from it.
            _name = Name;
            LoadConfig( store );
        }

        #endregion

        public static string ParameterCode
        {
            get { return _paramterCode; }
        }

        public static string DEFAULT_TYPE = "Default";
        public static string CUSTOM_TYPE = "Custom";

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public string Code
        {
            get
            {
                // You need to collect the render code from the default widget code plus default value
                if (_parameterValue != null)
                {
                    string OutputCode = string.Empty;
                    // Splitting on n markers gives n+1 pieces, and value i is inserted after piece
                    // i but not after the last one. For example, "A<!--CODE--!>B" with {"x"} gives
                    // pieces "A" and "B", and the result is "AxB".
                    string[] SplitCode = System.Text.RegularExpressions.Regex.Split( _code, _paramterCode );
                    for (int i = 0; i < SplitCode.Length; i++)
                    {
                        OutputCode += SplitCode[i];
                        if (i != SplitCode.Length - 1)
                            OutputCode += _parameterValue[i];
                    }
                    return OutputCode;
                }
                else
                {
                    return _code;
                }
            }
        }

        public string Name
        {
            get { return _name; }
        }

        public bool IsDefaultCode
        {
            get
            {
                // The null state of the parameter array is the only thing that decides the type,
                // so Default and Custom are set only by the constructors and LoadConfig.
                if (_parameterValue != null)
                    return true;
                else
                    return false;
            }
        }

        public bool IsCustomCode
        {
            get { return !IsDefaultCode; }
        }

        public string CodeType
        {
            get
            {
                if (IsDefaultCode)
                    return DEFAULT_TYPE;
                else
                    return CUSTOM_TYPE;
            }
        }        

        public string ConfigNameIsEnabled
        {
            // For the name "Footer" the key is "WidgetFooterIsEnabled". The static Get methods
            // below build the same keys when no instance exists.
            get { return "Widget" + _name + "IsEnabled"; }
        }

        public string ConfigNameType
        {
            get { return "Widget" + _name + "Type"; }
        }

        public string ConfigNameCode
        {
            get { return "Widget" + _name + "Code"; }
        }

        public string ConfigNameParameterValue
        {
            get { return "Widget" + _name + "ParameterValue"; }
        }

        public static string GetConfigNameIsEnabled( string Name )
        {
            return "Widget" + Name + "IsEnabled";
        }

        public static string GetConfigNameType( string Name )
        {
            return "Widget" + Name + "Type";
        }

        public static string GetConfigNameCode( string Name )
        {
            return "Widget" + Name + "Code";
        }

        public static string GetConfigNameParameterValue( string Name )
        {
            return "Widget" + Name + "ParameterValue";
        }

        public string GetParameterValue( int Index )
        {
            // The index is checked only by the array itself, so an index past the last value
            // throws.
            if (_parameterValue == null)
                return string.Empty;
            else
                return _parameterValue[Index];
        }

        public string GetParameterValue()
        {
            if ( _parameterValue == null )
                return string.Empty;

            string OutputValue = string.Empty;
            for ( int i = 0; i < _parameterValue.Length; i++ )
            {
                // Each value gets a leading comma, and the first comma is dropped afterwards:
                // {"a","b"} becomes ",a,b" and then "a,b".
                OutputValue += ("," + _parameterValue[i]);
            }

            // An empty array leaves the string empty, and Substring(1) would throw on that.
            if ( OutputValue.Length == 0 )
                return string.Empty;

            return OutputValue.Substring( 1 );
        }

        public void SaveConfig( Torvalio.Domain.Stores.Store store )
        {
            // Each key is looked up in the Configurations collection, and that entry is updated
            // for the given store.
            DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[ConfigNameIsEnabled],
                Enabled.ToString(), store );
            DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[ConfigNameType],
                CodeType, store );
            // The rendered Code is stored, with the markers already replaced, not the raw _code.
            DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[ConfigNameCode],
                Code, store );

            DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[ConfigNameParameterValue],
                GetParameterValue(), store );
        }

        public void LoadConfig( Torvalio.Domain.Stores.Store store )
        {
            // Any failure while reading is replaced by a generic exception, and the original
            // exception is not kept.
            try
            {
                _enabled = ConvertUtilities.ToBoolean( DataAccessContext.Configurations.GetValue( ConfigNameIsEnabled, store ) );
                _code = DataAccessContext.Configurations.GetValue( ConfigNameCode, store );
                string CodeType = DataAccessContext.Configurations.GetValue( ConfigNameType, store );

                // Any stored type other than "Default" gives null parameters and so makes the
                // widget Custom.
                if (CodeType == DEFAULT_TYPE)
                {
                    string TempPara = DataAccessContext.Configurations.GetValue( ConfigNameParameterValue, store );
                    // Splitting on commas reverses GetParameterValue(). A value that itself
                    // contains a comma comes back as separate entries, and an empty stored string
                    // gives one empty entry.
                    string[] TempList = TempPara.Split( ',' );

                    _parameterValue = new string[TempList.Length];
                    for ( int i = 0; i < TempList.Length; i++ )
                    {
                        _parameterValue[i] = TempList[i];
                    }
                }
                else
                {
                    _parameterValue = null;
                }

            }
            catch
            {
                throw new Exception( "Widget: Cannot load configuration" );
            }
        }

    }
}
