/*
 * Converts a TItem to TResult with the help of an IMapper of TItem. IMapper.Apply accepts
 * converters of this type.
 */
using System;

namespace QuickBooksAdapter {
    interface IConverter<TResult,TItem> {
        TResult Convert(IMapper<TItem> mapper, TItem item);
    }
}
