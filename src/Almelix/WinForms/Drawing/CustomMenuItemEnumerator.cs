using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using App.WinForms.Internal;

// ReSharper disable once CheckNamespace
namespace Almelix.WinForms.Drawing
{
    /// <summary>
    /// Supports a simple iteration over a
    /// <see cref="T:Almelix.WinForms.Drawing.CustomMenu"/> collection.
    /// </summary>
    /// <seealso cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/>
    /// <seealso cref="T:Almelix.WinForms.Drawing.CustomMenu"/>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public sealed class CustomMenuItemEnumerator : IEnumerator<CustomMenuItem>
    {
        #region CustomMenuItemEnumerator(CustomMenu)

        /// <summary>
        /// The enumerator keeps a reference to the live collection, not a snapshot. Adding or
        /// removing items during a loop changes what the enumerator sees.
        /// </summary>
        internal CustomMenuItemEnumerator(CustomMenu col)
        {
            m_collection = col;
            // -1 means before the first item. Current throws until MoveNext has been called.
            m_index = -1;
        }

        #endregion

        #region IEnumerator.Current

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        #endregion

        #region IDisposable.Dispose()

        /// <summary>
        /// Dispose does nothing because the enumerator holds no resources. It is there to satisfy
        /// IEnumerator&lt;T&gt;.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Dispose() { }

        #endregion

        #region IEnumerator<CustomMenuItem>.Current

        CustomMenuItem IEnumerator<CustomMenuItem>.Current
        {
            get
            {
                return Current;
            }
        }

        #endregion

        #region Current

        /// <summary>
        /// Gets the current <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> item
        /// in the collection.
        /// </summary>
        /// <value>
        /// The current <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> item.
        /// </value>
        public CustomMenuItem Current
        {
            get
            {
                if (m_index == -1)
                {
                    throw new InvalidOperationException(
                        ImageResources.GetString(ResourceKeys.EnumerationNotStartedMsg));
                }

                // An index equal to Count means the end has been passed. MoveNext stops the index
                // at Count, so this case can occur after the end.
                if (m_index == m_collection.Count)
                {
                    throw new InvalidOperationException(
                        ImageResources.GetString(ResourceKeys.EnumerationEndedMsg));
                }

                // The collection indexer checks the range again, so if items are removed during
                // the loop this throws ArgumentOutOfRangeException.
                return m_collection[m_index];
            }
        }

        #endregion

        #region MoveNext()

        /// <summary>
        /// Advances the enumerator to the next menu item of the collection.
        /// </summary>
        /// <returns>
        /// <b>true</b> if the enumerator was successfully advanced 
        /// to the next element; <b>false</b> if the enumerator has passed
        /// the end of the collection.
        /// </returns>
        public bool MoveNext()
        {
            // Once the index reaches Count it stays there, so repeated MoveNext calls after the
            // end keep returning false.
            if (m_index < m_collection.Count)
            {
                ++m_index;

                return (m_index < m_collection.Count);
            }

            return false;
        }

        #endregion

        #region Reset()

        /// <summary>
        /// Sets the enumerator to its initial position, 
        /// which is before the first element in the collection. 
        /// </summary>
        public void Reset()
        {
            // Goes back to before the first item. MoveNext must be called again before Current can
            // be read.
            m_index = -1;
        }

        #endregion

        #region Private Fields

        private CustomMenu m_collection;
        private int m_index;

        #endregion
    }
}
