/*
 * Drives a Unity component from a data object by reflection: each public parameterless void method
 * whose name contains "SetBinding" is a binding, keyed by its name with that text removed. Setting
 * DataContext detaches the old object's handlers, runs every binding except those ending in
 * "Command", and then subscribes to the new object's INotifyPropertyChanged events. A change event
 * then runs only the binding matching the property name. Keys with an underscore, such as
 * "Player_Health", also subscribe to the "Player" property of the data context, so that its own
 * "Health" changes reach that binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Galtelor.Unity3d.Bindings {
    public class Bindable : MonoBehaviour, IDisposable {

        private object _dataContext;
        protected List<string> InnerBindings;
        protected Dictionary<string, MethodInfo> BindingMethods { get; private set; }

        protected Bindable() {
            StartBindingSystem();
        }

        private void StartBindingSystem()
        {
            
            // Keys come from the method name, e.g. SetBindingPlayer_Health gives "Player_Health"
            // and SetBindingName gives "Name". Two methods giving the same key make ToDictionary
            // throw here, during construction.
            BindingMethods = GetType().GetMethods()
                .Where(x => x.Name.StartsWith("SetBinding") && x.ReturnType == typeof(void) &&
                            !x.GetParameters().Any()).ToDictionary(info => info.Name.Replace("SetBinding", string.Empty),
                    info => info);

            //Cache Inner Items
            InnerBindings = BindingMethods.Where(x => x.Key.Contains("_")).Select(x => x.Key.Split(Convert.ToChar("_")).First()).ToList();
        }


        public object OldDataContext { get; private set; }
        public object DataContext {
            get { return _dataContext; }
            internal set {
                // Objects compare by reference, so assigning the same instance again does not
                // re-run the bindings.
                if(_dataContext == value) return;

                OldDataContext = _dataContext;
                _dataContext   = value;

                // Handlers on the old object are removed before the bindings run, so events from
                // it no longer reach this component.
                RemoveEventFromDataContext(OldDataContext);
                OnDataContextSet();
                AddEventToDataContext(_dataContext);
            }
        }
        protected virtual void OnDataContextSet() {
            foreach (var method in BindingMethods) {
                //Do not invoke commands. It might be unwanted here.
                if(method.Key.EndsWith("Command")) continue;

                method.Value.Invoke(this,null);
            }
        }
        /// <summary>
        /// For "Health", with no direct key, each inner prefix is tried in order; "Player_Health"
        /// is used if it exists. Names that match nothing are ignored, and the sender is not
        /// checked.
        /// </summary>
        protected virtual void PropertyChanged(string propertyName) {
            //Invoke All
            if (propertyName == "all") {
                OnDataContextSet();
                return;
            }


            //If we don't have the binding, lets check if it has Inner properties
            if (!BindingMethods.ContainsKey(propertyName)) {
                var found = false;
                foreach (var innerBinding in InnerBindings) {
                    var innerPropertyName = $"{innerBinding}_{propertyName}";    
                    if(!BindingMethods.ContainsKey(innerPropertyName)) continue;

                    propertyName = innerPropertyName;
                    found        = true;
                    break;
                }
                
                //Still not found? ignore this 
                if (!found) return;
            }

            var bindingMethod = BindingMethods[propertyName];
            bindingMethod.Invoke(this,null);
        }

        #region Disposable
        ~Bindable() {
            Dispose();
        }

        /// <summary>
        /// Detaches both the current and previous objects and clears them without running any
        /// binding.
        /// </summary>
        public virtual void Dispose() {
            RemoveEventFromDataContext(OldDataContext);
            RemoveEventFromDataContext(_dataContext);
            OldDataContext = null;
            _dataContext   = null;
        }
        #endregion

        #region NotifyPropertyChanged
        private void RemoveEventFromDataContext(object item) {

            var inpc = item as INotifyPropertyChanged;
            if(inpc == null) return;
            
            inpc.PropertyChanged -= it_PropertyChanged;

            if (InnerBindings == null) return;
            // If reading an inner property fails, for example because the property does not exist,
            // the exception is swallowed and that inner object gets no handler.
            foreach (var innerBinding in InnerBindings) {

                try {
                    var innerItem = inpc.GetType().GetProperty(innerBinding).GetGetMethod().Invoke(inpc,null);
                    var inpcInner = innerItem as INotifyPropertyChanged;
                    if (inpcInner != null) inpcInner.PropertyChanged -= it_PropertyChanged;

                } catch (Exception) {
                }


            }

        }


        private void AddEventToDataContext(object item) {
            var inpc = item as INotifyPropertyChanged;

            if(inpc == null) return;

            inpc.PropertyChanged += it_PropertyChanged;

            if (InnerBindings == null) return;
            foreach (var innerBinding in InnerBindings) {

                try {
                    var innerItem = inpc.GetType().GetProperty(innerBinding).GetGetMethod().Invoke(inpc,null);
                    var inpcInner = innerItem as INotifyPropertyChanged;
                    if (inpcInner != null) inpcInner.PropertyChanged += it_PropertyChanged;

                } catch (Exception) {
                }


            }
        }

        /// <summary>
        /// Outer and inner objects share this handler, so routing depends only on the property
        /// name.
        /// </summary>
        private void it_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            this.PropertyChanged(e.PropertyName);
        }
        #endregion

    }

    public class Bindable<T> : Bindable {

        public new T DataContext {
            // Throws InvalidCastException if the stored object is not a T.
            get { return (T)base.DataContext; }
            set { base.DataContext = value; }
        }

        public  new T OldDataContext {
            get { return (T)base.OldDataContext; }
        }

    }

}
