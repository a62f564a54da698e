/*
 * Names the kind of value a data chunk collection holds, with Unknown as the zero default.
 */
using Google.Protobuf;
using System;
using System.Collections.Concurrent;
using IxroRa.Lanravia.PelraLor.Logging;

namespace IxroRa.Lanravia.PelraLor
{
    public enum DataChunkCollectionType
    {
        Unknown,
        String,
        Integer,
        Double
    }
}
