/*
 * Holds a postal and contact address as eleven string fields exposed through read-only properties,
 * built either by its constructors or by the nested Factory. The Factory's With methods chain on
 * one builder, and Create hands the collected values to the eleven-argument constructor, which
 * turns each null into an empty string. Every construction path leaves all fields non-null, and
 * GetHashCode relies on that because it calls GetHashCode on each field with no check. Equals and
 * GetHashCode use the same eleven fields. CreateShippingAddress wraps a created Address in a
 * ShippingAddress with a residential flag.
 */
namespace Torvalio.Base.Domain
{
    public class Address
    {
        #region Public Methods

        /// <summary>
        /// Returns a new builder on each call, so separate callers never share builder state.
        /// </summary>
        public static Factory GetFactory()
        {
            return new Factory();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Each of the eleven getters returns its backing field directly; no shown construction
        /// path leaves any of them null.
        /// </summary>
        public string FirstName
        {
            get
            {
                return _firstName;
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
        }

        public string Company
        {
            get
            {
                return _company;
            }
        }

        public string Address1
        {
            get
            {
                return _address1;
            }
        }

        public string Address2
        {
            get
            {
                return _address2;
            }
        }

        public string City
        {
            get
            {
                return _city;
            }
        }

        public string State
        {
            get
            {
                return _state;
            }
        }

        public string Zip
        {
            get
            {
                return _zip;
            }
        }

        public string Country
        {
            get
            {
                return _country;
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }
        }

        public string Fax
        {
            get
            {
                return _fax;
            }
        }

        #endregion

        #region Public Methods

        public Address()
        {
        }

        /// <summary>
        /// Copies the eleven string references; strings are immutable, so sharing them is enough. A
        /// null argument throws NullReferenceException on the first field read. No null
        /// normalization is needed because the source was itself built by a constructor that
        /// already guarantees non-null fields.
        /// </summary>
        public Address( Address address )
        {
            _firstName = address._firstName;
            _lastName = address._lastName;
            _company = address._company;
            _address1 = address._address1;
            _address2 = address._address2;
            _city = address._city;
            _state = address._state;
            _zip = address._zip;
            _country = address._country;
            _phone = address._phone;
            _fax = address._fax;
        }

        /// <summary>
        /// Accepts null for any argument. For example, a Factory given only WithCity("X") and
        /// WithZip(null) yields City "X" and Zip "", with every other field empty.
        /// </summary>
        public Address( string firstName, string lastName, string company,
            string address1, string address2, string city, string state,
            string zip, string country, string phone, string fax )
        {
            _firstName = firstName;
            _lastName = lastName;
            _company = company;
            _address1 = address1;
            _address2 = address2;
            _city = city;
            _state = state;
            _zip = zip;
            _country = country;
            _phone = phone;
            _fax = fax;

            // Normalizing after the assignments keeps the non-null invariant that GetHashCode
            // depends on.
            if (_firstName == null)
                _firstName = string.Empty;
            if (_lastName == null)
                _lastName = string.Empty;
            if (_company == null)
                _company = string.Empty;
            if (_address1 == null)
                _address1 = string.Empty;
            if (_address2 == null)
                _address2 = string.Empty;
            if (_city == null)
                _city = string.Empty;
            if (_state == null)
                _state = string.Empty;
            if (_zip == null)
                _zip = string.Empty;
            if (_country == null)
                _country = string.Empty;
            if (_phone == null)
                _phone = string.Empty;
            if (_fax == null)
                _fax = string.Empty;
        }

        /// <summary>
        /// Because of the `as` cast, a ShippingAddress equals a plain Address with the same eleven
        /// fields, and its extra values are ignored. String == is ordinal and case-sensitive, so
        /// "Main St" and "main st" differ.
        /// </summary>
        public override bool Equals( object obj )
        {
            Address other = obj as Address;
            if (other == null)
                return false;

            return FirstName == other.FirstName &&
                LastName == other.LastName &&
                Company == other.Company &&
                Address1 == other.Address1 &&
                Address2 == other.Address2 &&
                City == other.City &&
                State == other.State &&
                Zip == other.Zip &&
                Country == other.Country &&
                Phone == other.Phone &&
                Fax == other.Fax;
        }

        /// <summary>
        /// Combines the same fields that Equals compares, so equal addresses hash equally. XOR
        /// ignores order: swapping the FirstName and LastName values gives the same hash, although
        /// Equals tells the two apart.
        /// </summary>
        public override int GetHashCode()
        {
            return _firstName.GetHashCode() ^ _lastName.GetHashCode() ^ _company.GetHashCode() ^
                    _address1.GetHashCode() ^ _address2.GetHashCode() ^ _city.GetHashCode() ^
                    _state.GetHashCode() ^ _zip.GetHashCode() ^ _country.GetHashCode() ^
                    _phone.GetHashCode() ^ _fax.GetHashCode();
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// The empty-string initializers give the parameterless constructor non-null fields too.
        /// </summary>
        private string _firstName = string.Empty;
        private string _lastName = string.Empty;
        private string _company = string.Empty;
        private string _address1 = string.Empty;
        private string _address2 = string.Empty;
        private string _city = string.Empty;
        private string _state = string.Empty;
        private string _zip = string.Empty;
        private string _country = string.Empty;
        private string _phone = string.Empty;
        private string _fax = string.Empty;

        #endregion

        #region Nested Classes

        /// <summary>
        /// Builder whose With methods return the same instance, so calls chain, as in
        /// GetFactory().WithCity(c).WithZip(z).Create(). Create does not reset it, so one factory
        /// can produce several addresses, each a separate object holding the values current at that
        /// call.
        /// </summary>
        public class Factory
        {
            public Factory()
            {
            }
            /// <summary>
            /// Every With method stores null as given; it becomes an empty string only when Create
            /// runs the Address constructor.
            /// </summary>
            public Factory WithFirstName( string value )
            {
                _firstName = value;
                return this;
            }
            public Factory WithLastName( string value )
            {
                _lastName = value;
                return this;
            }
            public Factory WithCompany( string value )
            {
                _company = value;
                return this;
            }
            public Factory WithAddress1( string value )
            {
                _address1 = value;
                return this;
            }
            public Factory WithAddress2( string value )
            {
                _address2 = value;
                return this;
            }
            public Factory WithCity( string value )
            {
                _city = value;
                return this;
            }
            public Factory WithState( string value )
            {
                _state = value;
                return this;
            }
            public Factory WithZip( string value )
            {
                _zip = value;
                return this;
            }
            public Factory WithCountry( string value )
            {
                _country = value;
                return this;
            }
            public Factory WithPhone( string value )
            {
                _phone = value;
                return this;
            }
            public Factory WithFax( string value )
            {
                _fax = value;
                return this;
            }

            public Address Create()
            {
                return new Address( _firstName, _lastName, _company,
                    _address1, _address2, _city, _state, _zip, _country, _phone, _fax );
            }

            /// <summary>
            /// Builds the Address first, then passes it to the ShippingAddress copy constructor.
            /// The result has the same address values plus the residential flag, and its ID, alias
            /// and customer values keep their defaults.
            /// </summary>
            public ShippingAddress CreateShippingAddress( bool residential )
            {
                return new ShippingAddress( Create(), residential );
            }

            /// <summary>
            /// Unset values stay empty, so an address created with no With calls has all eleven
            /// fields empty.
            /// </summary>
            private string _firstName = string.Empty;
            private string _lastName = string.Empty;
            private string _company = string.Empty;
            private string _address1 = string.Empty;
            private string _address2 = string.Empty;
            private string _city = string.Empty;
            private string _state = string.Empty;
            private string _zip = string.Empty;
            private string _country = string.Empty;
            private string _phone = string.Empty;
            private string _fax = string.Empty;
        }

        #endregion
    }
}
