/*
 * Exception whose message is always the text in the public static Errortext field.
 */
using System;

namespace MileDex
{
    public class LsJsonWebserviceException : Exception
    {
        public LsJsonWebserviceException() : base(Errortext) { }
        public static string Errortext = "Verbindung zum Shop mehrfach fehlgeschlagen. Bitte überprüfen Sie Ihre Internetverbindung.";
    }
}
