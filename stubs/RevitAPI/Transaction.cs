// Stand-in for Revit's transactions (RevitAPI.dll): one transaction at a time per document; a
// roll-back undoes the changes made since it started.
using System;

namespace Autodesk.Revit.DB
{
    public partial class Transaction : IDisposable
    {
        /// <summary>
        /// Rolling back undoes only the changes that this stub's undo log recorded since Start,
        /// because Start clears the document's log.
        /// </summary>
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name = null)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            Name = name;
        }

        public string Name { get; private set; }

        public TransactionStatus Start(string name)
        {
            Name = name;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (_document.OpenTransaction != null)
            {
                throw new Exceptions.InvalidOperationException("Starting a new transaction is not permitted while another transaction is open.");
            }

            if (string.IsNullOrEmpty(Name))
            {
                throw new Exceptions.InvalidOperationException("The transaction has no name.");
            }

            _document.OpenTransaction = this;
            _document.UndoLog.Clear();
            return _status = TransactionStatus.Started;
        }

        /// <summary>
        /// Commit always returns Committed in this stub and runs no failure handling, whereas
        /// Revit's Commit processes failures and can return RolledBack or another status.
        /// </summary>
        public TransactionStatus Commit()
        {
            End();
            return _status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            Undo(_document, 0);
            End();
            return _status = TransactionStatus.RolledBack;
        }

        public TransactionStatus GetStatus() => _status;
        public bool HasStarted() => _status != TransactionStatus.Uninitialized;
        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;

        public void Dispose()
        {
            if (_status == TransactionStatus.Started)
            {
                RollBack();
            }
        }

        private void End()
        {
            if (_status != TransactionStatus.Started)
            {
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            }

            _document.OpenTransaction = null;
            _document.OpenGroup?.Log.AddRange(_document.UndoLog);
            _document.UndoLog.Clear();
        }

        internal static void Undo(Document document, int from)
        {
            for (int i = document.UndoLog.Count - 1; i >= from; i--)
            {
                document.UndoLog[i]();
            }

            document.UndoLog.RemoveRange(from, document.UndoLog.Count - from);
        }
    }

    public partial class SubTransaction : IDisposable
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private int _start;

        public SubTransaction(Document document)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public TransactionStatus Start()
        {
            if (_document.OpenTransaction == null)
            {
                throw new Exceptions.InvalidOperationException("A sub-transaction can only be started inside an open transaction.");
            }

            _start = _document.UndoLog.Count;
            return _status = TransactionStatus.Started;
        }

        /// <summary>
        /// Commit here only sets the status and does not check that Start was called, whereas
        /// Revit's SubTransaction.Commit throws when the sub-transaction is not active.
        /// </summary>
        public TransactionStatus Commit() => _status = TransactionStatus.Committed;

        public TransactionStatus RollBack()
        {
            Transaction.Undo(_document, _start);
            return _status = TransactionStatus.RolledBack;
        }

        public TransactionStatus GetStatus() => _status;

        public void Dispose()
        {
            if (_status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }
}
