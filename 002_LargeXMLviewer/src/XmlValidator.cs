/*
 * Checks that a stream holds well-formed XML by reading it to the end with default XmlReader
 * settings. It returns the first exception thrown, or null on success, and always closes the
 * stream, so the caller must not use it afterwards.
 */
using System;
using System.IO;
using System.Xml;

namespace LargeXMLviewer
{
    class XmlValidator
    {
        internal Exception CheckValidity(Stream inputStream)
        {
            
            try
            {                
                using (XmlReader reader = XmlReader.Create(inputStream))
                {                  
                    while (reader.Read()) {                         
                    }
                }
                
            }
            catch (Exception e)
            {
                return e;
            }
            finally
            {
                inputStream.Close();
            }

            return null;
        }
    }
}
