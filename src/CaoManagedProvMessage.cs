using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.FTPS
{
    /// <summary>
    /// Message object.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("2402f67e-1f7e-42d8-9e22-bad559c04155")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CaoManagedProvMessage : CaoManagedProvMessageBase
    {
        /// <summary>
        /// The number.
        /// </summary>
        private int _number;

        /// <summary>
        /// The value.
        /// </summary>
        private object _value;

        /// <summary>
        /// The datetime.
        /// </summary>
        private DateTime _datetime;

        /// <summary>
        /// The description.
        /// </summary>
        private string _description;

        /// <summary>
        /// The source.
        /// </summary>
        private string _source;

        /// <summary>
        /// The destination.
        /// </summary>
        private string _destination;

        /// <summary>
        /// Initializes a new instance of the CaoManagedProvMessage class.
        /// </summary>
        /// <param name="number">the number.</param>
        /// <param name="value">The message value.</param>
        public CaoManagedProvMessage(int number, object value)
            : this(number, value, System.DateTime.Now, string.Empty, string.Empty, string.Empty)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the CaoManagedProvMessage class.
        /// </summary>
        /// <param name="number">the number.</param>
        /// <param name="value">The message value.</param>
        /// <param name="datetime">DateTime</param>
        public CaoManagedProvMessage(int number, object value, DateTime datetime)
            : this(number, value, datetime, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CaoManagedProvMessage class.
        /// </summary>
        /// <param name="number">the number.</param>
        /// <param name="value">The message value.</param>
        /// <param name="datetime">DateTime</param>
        /// <param name="description">A description of the message.</param>
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description)
            : this(number, value, datetime, description, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CaoManagedProvMessage class.
        /// </summary>
        /// <param name="number">the number.</param>
        /// <param name="value">The message value.</param>
        /// <param name="datetime">DateTime</param>
        /// <param name="description">A description of the message.</param>
        /// <param name="source">A message source.</param>
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source)
            : this(number, value, datetime, description, source, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CaoManagedProvMessage class.
        /// </summary>
        /// <param name="number">the number.</param>
        /// <param name="value">The message value.</param>
        /// <param name="datetime">DateTime</param>
        /// <param name="description">A description of the message.</param>
        /// <param name="source">A message source.</param>
        /// <param name="destination">A destination of the message.</param>
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source, string destination)
        {
            // Fields are set only here. Every property is a read-only view of them.
            _number = number;
            _value = value;
            _datetime = datetime;
            _description = description;
            _source = source;
            _destination = destination;
        }

        #region CaoManagedProvMessageBase members
        /// <summary>
        /// Dispose the managed object.
        /// </summary>
        protected override void DisposeManagedObjects()
        {

        }
        /// <summary>
        /// Dispose the unmanaged object.
        /// </summary>
        protected override void DisposeUnmanagedObjects()
        {

        }
        /// <summary>
        /// Clear the error on the controller.
        /// </summary>
        public override void Clear()
        {            
            
        }
        /// <summary>
        /// Send a reply to a message from the controller
        /// </summary>
        /// <param name="vntData">Extra Information</param>
        public override void Reply(object vntData)
        {
            // Replying to messages is not supported by this provider.
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }
        /// <summary>
        /// Gets the point of time when a message was generated.
        /// </summary>
        public override object DateTime
        {
            get { return _datetime; }
        }
        /// <summary>
        /// Gets description of the message.
        /// </summary>
        public override string Description
        {
            get { return _description; }
        }
        /// <summary>
        /// Gets a destination of the message.
        /// </summary>
        public override string Destination 
        {
            get { return _destination; }
        }
        /// <summary>
        /// Gets message number.
        /// </summary>
        public override int Number 
        {
            get { return _number; }
        }
        /// <summary>
        /// Gets name to discern the source of the error.
        /// </summary>
        public override string Source 
        {
            get { return _source; }
        }
        /// <summary>
        /// Gets message value.
        /// </summary>
        public override object Value 
        {
            get { return _value; }
        }
        #endregion
    }
}
