/*
 * Feeds text chunks to one DeviceRawDataProcessor the way separate serial reads would arrive, and
 * checks which packets each chunk completes. The processor keeps unfinished text between calls, so
 * a test reuses one instance across its Feed calls.
 */
using System.Collections.Generic;
using SELMETRA.FWCS;
using Xunit;

public class RawDataProcessorTests
{
    private static Queue<DeviceData> Feed(DeviceRawDataProcessor processor, string chunk)
    {
        var queue = new Queue<DeviceData>();
        // Each call gets a new queue, so the caller sees only the packets this chunk finished.
        processor.Process(new DeviceRawData { rawData = chunk.ToCharArray(), numberOfBytes = chunk.Length }, ref queue);
        return queue;
    }

    [Fact]
    public void ALineThatArrivesInThreeReadsKeepsItsStart()
    {
        var processor = new DeviceRawDataProcessor();

        Assert.Empty(Feed(processor, "ME:BD:ID=101:S=0:P=0:PL=0001"));
        Assert.Empty(Feed(processor, "0000"));
        // The carriage return ends the bulk line, and the PL value is joined across the three
        // reads: "0001" + "0000" + "4800" gives "000100004800".
        Queue<DeviceData> queue = Feed(processor, "4800\rME:R:ID=1");

        DeviceData packet = Assert.Single(queue);
        Assert.Equal(DeviceResponse.RESPONSE_BULKDATA, packet.ResponseType);
        Assert.Equal("000100004800", packet.bulkDataPacket);
        // The unfinished line that follows is kept for the next read.
        Assert.Equal("101", Assert.Single(Feed(processor, "01:S=0:Ack=OK\r")).deviceID);
    }

    [Fact]
    public void ARadioReplyWithoutFieldsIsNotValid()
    {
        Assert.False(Assert.Single(Feed(new DeviceRawDataProcessor(), "RE\r")).isValidResponse);
    }
}
