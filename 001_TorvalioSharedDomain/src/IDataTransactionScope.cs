/*
 * A factory hands out disposable transaction scopes that callers can mark complete.
 */
using System;

namespace Torvalio.Shared.Domain
{
    public interface IDataTransactionScope : IDisposable
    {
        void Complete();
    }

    public interface ITransactionFactory
    {
        IDataTransactionScope CreateTransactionScope();
    }

}
