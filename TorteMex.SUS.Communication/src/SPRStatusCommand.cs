using System;
using System.Xml;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Communication
{
    /// <summary>
    /// Defines SPR status command.
    /// </summary>
    public class SPRStatusCommand : SPRCommand
    {
        #region Class Members

        //The type of status request this command is.
        protected StatusRequestType statusRequestType = StatusRequestType.Unknown;

        /// <summary>
        /// Gets type of status request.
        /// </summary>
        /// <value>Type of status request.</value>
        public StatusRequestType StatusRequestType
        {
            get { return this.statusRequestType; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SPRStatusCommand"/> class.
        /// </summary>
        /// <param name="commandType">Type of command.</param>
        /// <param name="radioType">Type of radio.</param>
        /// <param name="requestType">Type of the request.</param>
        /// <param name="node">Command node.</param>
        public SPRStatusCommand(CommandTypes commandType
                                , RadioType radioType
                                , string requestType
                                , XmlNode node)
            : base(commandType, radioType, node)
        {
            // Enum.Parse ignores case here and also accepts numeric strings, so "5" parses even if
            // it names no defined member.
            try
            {
                //Parse enumerations so that we can put a StatusRequestType into the class member
                //this way we don't have to use strings in other classes to discriminate message
                //types.
                this.statusRequestType = (StatusRequestType)Enum.Parse(typeof(StatusRequestType)
                                                                       , requestType
                                                                       , true);
            }
            catch (ArgumentException e)
            {
                // A null requestType throws ArgumentNullException, which this catch also handles.
                // A bad name is only logged and statusRequestType keeps its Unknown default, so
                // construction never fails on that input.
                Logger.Log(LogLevel.EXCP, "SPRStatusCommand - " + e.Message);
            }
        }
        #endregion

    }
}
