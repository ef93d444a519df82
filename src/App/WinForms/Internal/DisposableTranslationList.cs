// *** CLS Compliance Checked ***
using System;
using System.Reflection;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
{
    /// <summary>
    /// Defines a list of translations holding disposable values.
    /// This class cannot be inherited.
    /// </summary>
    /// <remarks>This class is for internal use only.</remarks>
    [DefaultMember("Item")]
    internal sealed class DisposableTranslationList : TranslationList
    {
        /// <summary>
        /// Creates a new instance of 
        /// <see cref="T:App.WinForms.Internal.DisposableTranslationList">DisposableTranslationList</see> 
        /// that is empty.
        /// </summary>
        internal DisposableTranslationList()
        {
        }


        /// <summary>
        /// Adds the specified text value and image to the current <see cref="T:Almelix.WinForms.Data.TranslationList" />.
        /// </summary>
        /// <param name="text">The text to be added to the current instance.</param>
        /// <param name="image">The image to be added to the current instance.</param>
        /// <returns>
        /// The position the item was added.
        /// </returns>
        internal int AddItem(string text, IDisposable image)
        {
            return Add(new TranslationListItem(text, image));
        }
        
        /// <summary>
        /// Removes all items from the current instance, optionally disposing their values.
        /// </summary>
        /// <param name="disposing">Specifies whether to Dispose the values.</param>
	    internal void ClearDisposing(bool disposing)
		{
			// Values are disposed before Clear runs, because the items can no longer be reached
			// once the list is emptied. When disposing, every stored value must be a non-null
			// IDisposable.
			if (disposing)
			{
				int intIndex = 0;
				while (intIndex < itemCount)
				{
					// If a Dispose call throws, the loop stops and Clear is never reached, so
					// every item stays in the list.
					GetDisposable(intIndex).Dispose();
					checked{++intIndex;}
				}				
			}
            // With disposing false, the values are dropped without being disposed, and their owner
            // stays responsible for them.
            Clear();
        }

        /// <summary>Gets the element at the specified index.</summary>
        /// <returns>The element at the specified index.</returns>
        /// <param name="index">The zero-based index of the element to get.</param>
        internal IDisposable GetDisposable(int index)
        {
            // The as cast yields null, not an exception, for a value that is not IDisposable.
            return GetItem(index) as IDisposable;
        }

    }
}
