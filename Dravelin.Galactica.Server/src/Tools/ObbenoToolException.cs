/*
 * Defines an exception that carries an integer exit code beside its message. Enum-typed
 * constructors cast to int and chain to the int ones, and a constructor given only a code builds
 * its message from it. The code is written and read back under the key "code" during
 * serialization.
 */
using System;
using System.Runtime.Serialization;

using Dravelin.Shared;


namespace Dravelin.Galactica.Server.Tools {
[Serializable]
class ObbenoToolException : InvException {
    private int code;

    private static String GetErrorMessage(int code) {
        try {
            // For example, code 3 yields the message "ExitCode_3".
            return "ExitCode_" + code;
        }
        catch (ArgumentException) {
            return null;
        }
    }

    public ObbenoToolException(int code, String message)
        : base(message) {
        this.code = code;
    }

    public ObbenoToolException(ObbenoToolExitCode code, String message)
        : this((int)code, message) {
    }

    public ObbenoToolException(int code)
        : this(code, GetErrorMessage(code)) {
    }

    public ObbenoToolException(ObbenoToolExitCode code)
        : this((int)code) {
    }

    public ObbenoToolException(SerializationInfo info, StreamingContext context)
        : base(info, context) {
        // Must use the same key that GetObjectData writes, or deserialization cannot find the
        // code.
        code = info.GetInt32("code");
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue("code", code);
    }

    public int Code {
        get { return code; }
    }
}
}
