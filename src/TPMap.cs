/*
 * Extends the Forms map with custom pins, a marker listener and a marker selector, each set
 * through a property that raises PropertyChanged only when the value changes. OnMarkerClick
 * forwards a clicked pin to the listener, and DataLoaded notifies subscribers of
 * DataLoadedNotifier.
 */
using Rendator.Interfaces;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace Rendator
{
    public class TPMap : Map
    {
        public TPMap()
        {

        }

        List<CustomPin> customPins;
        public List<CustomPin> CustomPins
        {
            set
            {
                // List does not override Equals, so this compares references, and reassigning the
                // same list after changing its contents raises no notification.
                if (Equals(customPins, value))
                {
                    return;
                }

                customPins = value;
                // With no argument, the caller's member name, CustomPins, is used as the changed
                // property's name.
                OnPropertyChanged();
            }
            get { return customPins; }
        }

        IMarkerListener markerListener;
        public IMarkerListener MarkerListener
        {
            get { return markerListener; }
            set
            {
                if (Equals(markerListener, value))
                {
                    return;
                }

                markerListener = value;
                OnPropertyChanged();
            }
        }

        IMarkerSelector markerSelector;
        public IMarkerSelector MarkerSelector
        {
            get
            {
                return markerSelector;
            }
            set
            {
                if (Equals(markerSelector, value))
                {
                    return;
                }

                markerSelector = value;
                OnPropertyChanged();
            }
        }

        public delegate void DataLoaderNotifier(object sender, EventArgs e);

        /// <summary>
        /// This is the private backing delegate for the event, and the event's add and remove
        /// accessors add handlers to it and remove them.
        /// </summary>
        DataLoaderNotifier DataLoaderHandler;

        public event DataLoaderNotifier DataLoadedNotifier
        {
            add => DataLoaderHandler += value;
            remove => DataLoaderHandler -= value;
        }

        public void OnMarkerClick(CustomPin pin)
        {
            if (markerListener != null)
            {
                markerListener.onMarkerClick(pin);
            }
        }

        public void DataLoaded()
        {
            // Invoking a null delegate would throw, so with no subscribers this simply returns.
            if (DataLoaderHandler == null)
            {
                return;
            }

            DataLoaderHandler(this, new EventArgs());
        }
    }
}
