/*
 * Base for view models: property setters go through SetProperty, which stores a value and raises
 * PropertyChanged only on a real change, and DataStore resolves the registered item store from
 * DependencyService on every access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace RalleNix.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public Services.IDataStore<Models.Item> DataStore => DependencyService.Get<Services.IDataStore<Models.Item>>();

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one, so setting
        /// IsBusy to true twice fires one event; onChanged runs before PropertyChanged, and
        /// CallerMemberName supplies the property name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName]string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the delegate first keeps a handler removed after the null check from causing
            // a null invocation.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
