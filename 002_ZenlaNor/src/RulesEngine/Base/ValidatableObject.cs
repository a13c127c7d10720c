using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RulesEngine.Base
{
    /// <summary>
    /// A value with the rules it must pass. Validate runs every rule, keeps the messages of the
    /// ones that fail in Errors, and sets IsValid. A new object counts as valid until validated.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidatableObject<T> : IValidity, INotifyPropertyChanged
    {
        private T _value;
        private bool _isValid = true;
        private List<string> _errors = new List<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

        public List<string> Errors
        {
            get => _errors;
            private set
            {
                _errors = value;
                OnPropertyChanged();
            }
        }

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged();
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                OnPropertyChanged();
            }
        }

        public bool Validate()
        {
            Errors = Validations.Where(rule => !rule.Check(Value))
                .Select(rule => rule.ValidationMessage)
                .ToList();
            IsValid = !Errors.Any();

            return IsValid;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
