// Stand-in for the MIDAS type library's IAppServer (COM data clients call an application server through it); that library can't be had here.
using System;

namespace Midas
{
    public interface IAppServer
    {
        Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        Object AS_DataRequest(string ProviderName, Object Data);
        Object AS_GetProviderNames();
        Object AS_GetParams(string ProviderName, ref object OwnerData);
        Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData);
        void AS_Execute(string ProviderName, String CommandText, ref Object Params, ref object OwnerData);
    }
}
