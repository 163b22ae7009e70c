using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace BralaNix.ViewModels
{
    /// <summary>
    /// Base for the view models: holds the busy, tap and title state and raises PropertyChanged for
    /// bindings.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public BaseViewModel()
        {
        }

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        bool isTap = false;
        public bool IsTap
        {
            get { return isTap; }
            set { SetProperty(ref isTap, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        /// <summary>
        /// Method is use to assign a value to property to raise the propertyChange notification event
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="backingStore">property instance variable name</param>
        /// <param name="value">property value to be assigned</param>
        /// <param name="propertyName">name of the property for which value are assigned</param>
        /// <param name="onChanged">action to be perform of value changed</param>
        /// <returns></returns>
        protected bool SetProperty<T>(ref T backingStore, T value,
        [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "",
        Action onChanged = null)
        {
            // An equal value returns false with no event, so bindings only refresh on a real
            // change.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // onChanged runs after the backing field is stored and before listeners are told, so
            // it already sees the new value.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The handler is read into a local first so a listener removed between the null check
            // and the call cannot cause a null reference.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
