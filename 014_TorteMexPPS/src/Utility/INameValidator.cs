using System;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// The result of testing a name, in the order the tests run.
    /// </summary>
    public enum NAME_VALID_ENUM
    {
        NAME_OK,
        NAME_BAD_CHARACTERS,
        NAME_DUPLICATE,
        NAME_BAD_LENGTH,
        NAME_RESERVED
    }

    /// <summary>
    /// The base of the name validators: isOK tells whether a name may be used.
    /// </summary>
    [Serializable]
    public abstract class INameValidator
    {
        public abstract INameValidator clone();

        public abstract bool isOK(string name);
    }
}
