/*
 * Holds one proximity picker option: ID, used by LocationEditViewModel as the option's list
 * position; Value, the distance in meters matched against the saved proximity; and Name, the label
 * shown to the user.
 */
using System;

using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class ProximityChoice
    {
        private int _id;
        private int _value;
        private String _name;

        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
    }
}
