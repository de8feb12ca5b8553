/*
 * Holds seven string values and raises PropertyChanged when five of them (Id, Password,
 * TokenString, Inforelay, Webrelay) are set to a different value, so data-bound views can refresh.
 * Those five setters compare first, store, then call NotifyPropertyChanged with the property's
 * name. Servicegateway and Searchserver store directly and raise no event.
 */
using System;
using System.ComponentModel;

namespace FenbeTec.Model
{
    public class Token : INotifyPropertyChanged
    {
        private string _id;
        private string _password;
        private string _tokenString;
        private string _inforelay;
        private string _webrelay;
        private string _searchserver;
        private string _servicegateway;

        /// <summary>
        /// This setter and the Searchserver setter store the value without raising PropertyChanged,
        /// so listeners are not told when either changes.
        /// </summary>
        public string Servicegateway
        {
            get { return _servicegateway; }
            set { _servicegateway = value; }
        }


        public string Searchserver
        {
            get { return _searchserver; }
            set { _searchserver = value; }
        }

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string, or null over
                // null, stores nothing and raises no event.
                if (_id != value)
                {
                    _id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    NotifyPropertyChanged("Password");
                }
            }
        }

        public string TokenString
        {
            get
            {
                return _tokenString;
            }
            set
            {
                if (_tokenString != value)
                {
                    _tokenString = value;
                    NotifyPropertyChanged("TokenString");
                }
            }
        }

        public string Inforelay
        {
            get
            {
                return _inforelay;
            }
            set
            {
                if (_inforelay != value)
                {
                    _inforelay = value;
                    NotifyPropertyChanged("Inforelay");
                }
            }
        }

        public string Webrelay
        {
            get
            {
                return _webrelay;
            }
            set
            {
                if (_webrelay != value)
                {
                    _webrelay = value;
                    NotifyPropertyChanged("Webrelay");
                }
            }
        }

        /// <summary>
        /// Handlers receive this instance and the changed property's name, for example "Password"
        /// after Password is set to a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
