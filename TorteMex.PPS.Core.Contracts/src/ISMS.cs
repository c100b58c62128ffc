/*
 * Reads a list of text messages and replaces the whole list.
 */
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISMS
    {
        List<string> GetMessages();
        void SetMessages(List<string> messages);
    }
}
