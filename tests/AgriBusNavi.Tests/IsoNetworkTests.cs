/*
 * Checks the ISO network code. Virtual terminal object pools are built, serialized and read back,
 * malformed data included, then fed through the device's frame decoder in fragments, as one whole
 * message, from a stored file and by CAN source address. A device description is parsed from XML
 * and written in binary, and CAN frames are split into signals and into priority, group and
 * addresses. The frame helpers build byte frames that AgriBusMessage.CreateFrom turns into its
 * shared message, so each frame is used before the next is made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Aid.AgriBusCore;
using Aid.IsoNetwork;
using Aid.IsoNetwork.TC;
using Aid.IsoNetwork.VT;
using Aid.IsoNetwork.VT.Objects;
using Xunit;
using MessageTypeEnum = Aid.AgriBusCore.MessageTypeEnum;

namespace AgriBusNavi.Tests
{
    // AgriBusMessage.CreateFrom hands out one shared message, so the frame tests run one at a time.
    [Collection("AgriBusMessage")]
    public class IsoNetworkTests
    {
        /// <summary>
        /// A working set with a data mask, soft key mask, container, button, input and output fields,
        /// macro, object pointer, colour map, graphics context, arched bar graph and input attributes.
        /// </summary>
        static VTObjectPool BuildPool()
        {
            // The working set shows data mask 1000 and places output string 7000; the mask names
            // soft key mask 4000 and places container 3000, which places input number 6000.
            var workingSet = new WorkingSet { ObjectID = 0, BackgroundColour = 1, Selectable = true, ActiveMask = 1000 };
            workingSet.ObjectList.Contents.Add(new PlacedObjectLink(7000, 0, 0));
            workingSet.LanguageCodeList.Contents.Add(new LanguageCode("en"));
            var dataMask = new DataMask { ObjectID = 1000, BackgroundColour = 2, SoftKeyMask = 4000 };
            dataMask.ObjectList.Contents.Add(new PlacedObjectLink(3000, 10, 20));
            // Macro 50 is referenced here and from the input attributes.
            dataMask.MacroList.Contents.Add(new MacroReference(1, 50));
            var softKeyMask = new SoftKeyMask { ObjectID = 4000 };
            softKeyMask.ObjectLinkList.Contents.Add(new ObjectLink(5000));
            var container = new Container { ObjectID = 3000, Width = 100, Height = 50 };
            container.ObjectList.Contents.Add(new PlacedObjectLink(6000, 5, 5));
            var macro = new Macro { ObjectID = 50 };
            // Eight command bytes, read back below as NumOfBytes 8.
            macro.Command.AddRange(new byte[] { 0xA0, 0xB8, 0x0B, 0x00, 0xFF, 0xFF, 0xFF, 0xFF });
            var colourMap = new ColourMap { ObjectID = 9000 };
            colourMap.Map.AddRange(new byte[] { 0, 1 });
            var attributes = new InputAttributes { ObjectID = 12000, ValidationString = "0123456789" };
            attributes.MacroList.Contents.Add(new MacroReference(2, 50));

            var pool = new VTObjectPool();
            // Objects go into the pool in this order, which the round trip compares type by type.
            foreach (var o in new VTObject[]
            {
                workingSet, dataMask, softKeyMask, container,
                new Button { ObjectID = 5000, Width = 60, Height = 40, KeyCode = 7 },
                new InputNumber { ObjectID = 6000, Width = 80, Height = 20, MaxValue = 100, Value = 42 },
                new OutputString { ObjectID = 7000, Width = 80, Height = 20, Value = "Hello" },
                macro,
                new ObjectPointer { ObjectID = 8000, Value = 7000 },
                colourMap,
                new GraphicsContext { ObjectID = 10000, ViewPortWidth = 100, ViewPortHeight = 80, CanvasWidth = 100, CanvasHeight = 80, ViewPortZoom = 1.5f },
                new OutputArchedBarGraph { ObjectID = 11000, Width = 100, Height = 100, EndAngle = 180, MaxValue = 100, Value = 30 },
                attributes,
            })
            {
                pool.Add(o);
            }
            return pool;
        }

        [Fact]
        public void ObjectPoolRoundTrips()
        {
            // Serialized, read with the second argument false, and serialized again; the two byte
            // arrays must match exactly.
            var bytes = BuildPool().Serialize();
            var read = new VTObjectPool();
            read.DeserializeFrom(bytes, false);

            // No errors recorded while reading.
            Assert.Empty(read.DeseralizationResultArray);
            Assert.Equal(BuildPool().ObjectPoolArray.Select(o => o.ObjectType), read.ObjectPoolArray.Select(o => o.ObjectType));
            Assert.Equal(bytes, read.Serialize());
            Assert.Equal(0, read.WorkingSetObject.ObjectID);
            Assert.Equal(8, ((Macro)read.GetObjectFrom(50)).NumOfBytes);
            Assert.Equal("0123456789", ((InputAttributes)read.GetObjectFrom(12000)).ValidationString);
            Assert.Equal(30, ((OutputArchedBarGraph)read.GetObjectFrom(11000)).Value);

            // A number read in exponential format is shown in that format.
            var number = new VTObjectPool();
            // 20000 with one decimal, in exponential format.
            number.Add(new InputNumber { ObjectID = 1, Width = 80, Height = 20, MaxValue = 100000, Value = 20000, NumOfDecimals = 1, Format = InputNumberFormat.UseExponentialFormat });
            // The same read pool is reused; the single-object check further down shows each read
            // replaces what was there.
            read.DeserializeFrom(number.Serialize(), false);
            Assert.Equal("2E+04", ((InputNumber)read.GetObjectFrom(1)).ScaledValueString);

            // A picture's macro count is written before its pixels, where it is read.
            var picture = new PictureGraphic { ObjectID = 2, Width = 1, ActualWidth = 8, ActualHeight = 2, RawData = new byte[] { 0xF0, 0x0F } };
            picture.MacroList.Contents.Add(new MacroReference(1, 50));
            var pictures = new VTObjectPool();
            pictures.Add(picture);
            read.DeserializeFrom(pictures.Serialize(), false);
            // The pixel bytes come back unchanged along with the macro list.
            Assert.Equal(new byte[] { 0xF0, 0x0F }, ((PictureGraphic)read.GetObjectFrom(2)).RawData);
            Assert.Equal(50, ((PictureGraphic)read.GetObjectFrom(2)).MacroList.Contents.Single().MacroID);

            // A string variable ending the data is read; one whose text runs past the end becomes an error object.
            var strings = new VTObjectPool();
            strings.Add(new StringVariable { ObjectID = 3, Value = "Hello" });
            read.DeserializeFrom(strings.Serialize(), false);
            Assert.Equal("Hello", ((StringVariable)read.GetObjectFrom(3)).Value);
            // Dropping the last byte cuts the text short; the pool then holds only an error object
            // for the size.
            read.DeserializeFrom(strings.Serialize()[..^1], false);
            Assert.Equal(VTErrorObjectErrorType.ObjectSizeError, ((VTErrorObject)read.ObjectPoolArray.Single()).Error);

            // So is a working set without language codes.
            var workingSets = new VTObjectPool();
            // No language code is added, unlike BuildPool's working set, and it still reads back.
            workingSets.Add(new WorkingSet { ObjectID = 4, ActiveMask = 2000 });
            read.DeserializeFrom(workingSets.Serialize(), false);
            Assert.Equal(2000, ((WorkingSet)read.GetObjectFrom(4)).ActiveMask);

            // An input boolean's value is written and read back.
            var booleans = new VTObjectPool();
            booleans.Add(new InputBoolean { ObjectID = 5, Width = 20, Value = 1 });
            read.DeserializeFrom(booleans.Serialize(), false);
            Assert.Equal(1, ((InputBoolean)read.GetObjectFrom(5)).Value);
        }

        /// <summary>
        /// The pool transfer (command byte 0x11, then the pool) as the device hands it on in
        /// working-set fragment frames of up to 224 bytes.
        /// </summary>
        static IEnumerable<AgriBusMessage> FragmentFrames(byte[] transfer)
        {
            // Splits the transfer into 224 byte pieces, the last taking what is left, so 498 bytes
            // become 224, 224 and 50.
            for (var start = 0; start < transfer.Length; start += 224)
            {
                var size = Math.Min(224, transfer.Length - start);
                // Each piece gets a fresh fixed-length payload: total length at 16 and 24, the
                // piece's start at 20, its size at 28, the bytes still to come at 32, and the data
                // from 36.
                var payload = new byte[IsoWSFragmentMessage.IsoWSDataFragmentPayloadLength];
                payload[0] = 0x26;
                BitConverter.GetBytes(0xE700u).CopyTo(payload, 4);
                BitConverter.GetBytes(transfer.Length).CopyTo(payload, 16);
                BitConverter.GetBytes(start).CopyTo(payload, 20);
                BitConverter.GetBytes(transfer.Length).CopyTo(payload, 24);
                BitConverter.GetBytes(size).CopyTo(payload, 28);
                BitConverter.GetBytes(transfer.Length - start - size).CopyTo(payload, 32);
                Array.Copy(transfer, start, payload, 36, size);
                // Yielded lazily, so each frame is built only when the loop asks, after the
                // previous shared message has been used.
                yield return Received(MessageTypeEnum.IsoWSDataFragment, payload);
            }
        }

        /// <summary>
        /// Wraps a payload in a frame: a 12 byte header holding the payload length and message
        /// type, each low byte first, then the payload, then a CRC-24 over header and payload
        /// stored high byte first in the last three bytes.
        /// </summary>
        static AgriBusMessage Received(MessageTypeEnum type, byte[] payload)
        {
            var frame = new byte[12 + payload.Length + 3];
            frame[0] = 0xAD;
            frame[1] = (byte)payload.Length;
            frame[2] = (byte)(payload.Length >> 8);
            frame[3] = (byte)(ushort)type;
            frame[4] = (byte)((ushort)type >> 8);
            payload.CopyTo(frame, 12);
            var crc = Aid.Rtcm.Crc24.CalcFrom(frame, 12 + payload.Length);
            frame[^3] = (byte)(crc >> 16);
            frame[^2] = (byte)(crc >> 8);
            frame[^1] = (byte)crc;
            // Returns the shared message, so the next call overwrites it.
            return AgriBusMessage.CreateFrom(frame, frame.Length);
        }

        /// <summary>
        /// The fragment frames as the device sends them, read by the device's decoder and handled
        /// on its epoch, hand the pool on to the ISO network proxy's virtual terminal.
        /// </summary>
        [Fact]
        public void FragmentedPoolTransferReachesTheVirtualTerminal()
        {
            var pool = BuildPool().Serialize();
            // Command byte 0x11, the pool, then zeros up to 448 + 50 = 498 bytes, so exactly three
            // fragments result.
            var transfer = new byte[] { 0x11 }.Concat(pool).Concat(new byte[448 + 50 - 1 - pool.Length]).ToArray();
            var device = new AgriBusCore();
            var objectPool = device.IsoNetworkProxy.VTServer.VTWSProxy.ObjectPool;
            var i = 0;
            foreach (var frame in FragmentFrames(transfer))
            {
                // Each frame's bytes go through the decoder and one device update handles them.
                device.MessageDecoder.AppendByteArray(frame.BinaryData, 0, frame.RawDataLength);
                device.Update(100);
                // Until the last 50 bytes are in, the terminal decodes nothing.
                Assert.Equal(i < 2, objectPool.ObjectPoolArray.Length == 0);
                i++;
            }
            // Three frames: two full ones and the 50 byte tail.
            Assert.Equal(3, i);
            // Only the first pool.Length bytes are compared, as the transfer carried padding after
            // the pool.
            Assert.Equal(pool, objectPool.Serialize().Take(pool.Length));
        }

        [Fact]
        public void WholeWorkingSetMessageAndStoredPoolAreDecoded()
        {
            var workingSet = new WorkingSet { ObjectID = 0, ActiveMask = 1000 };
            workingSet.LanguageCodeList.Contents.Add(new LanguageCode("ja"));
            var pool = new VTObjectPool();
            pool.Add(workingSet);
            var bytes = pool.Serialize();

            // A whole message: the length of command byte plus pool at 8, command byte 0x11 at 12,
            // the pool from 13.
            var payload = new byte[IsoWSMessage.IsoWSDataPayloadLength];
            payload[0] = 0x26;
            BitConverter.GetBytes(bytes.Length + 1).CopyTo(payload, 8);
            payload[12] = 0x11;
            bytes.CopyTo(payload, 13);
            var message = new IsoWSMessage();
            message.OverWriteWith(Received(MessageTypeEnum.IsoWSData, payload));
            var proxy = new IsoNetworkProxy();
            // The proxy's pool must serialize back to exactly the bytes sent.
            proxy.VTServer.HandleMessage(message.WsMessage);
            Assert.Equal(bytes, proxy.VTServer.VTWSProxy.ObjectPool.Serialize());

            // A stored pool file has no command byte in front.
            var stored = new IsoNetworkProxy();
            stored.VTServer.LoadObjectPoolFrom(new MemoryStream(BuildPool().Serialize()));
            Assert.Equal(BuildPool().Serialize(), stored.VTServer.VTWSProxy.ObjectPool.Serialize());

            // A frame goes to the working set registered under its source address.
            var registered = new VTWSProxy();
            // The private address table is reached by reflection to register a proxy under source
            // address 0x80.
            var byAddress = (Dictionary<int, WSProxy>)typeof(VTServerProxy).GetProperty("WSDictionaryByAddress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stored.VTServer);
            byAddress.Add(0x80, registered);
            var variable = new VTObjectPool();
            variable.Add(new NumberVariable { ObjectID = 5, Value = 42 });
            // The low byte of the CAN ID, 0x80, is the source address, as the last test shows, so
            // this frame goes to the registered proxy.
            var frame = new ImplementMessage { CanId = 0x18E72680, DataSize = 8 };
            // The command byte and the pool are written into the frame's data.
            new byte[] { 0x11 }.Concat(variable.Serialize()).ToArray().CopyTo(frame.BinaryData, 0);
            stored.VTServer.HandleMessage(frame);
            Assert.Equal(variable.Serialize(), registered.ObjectPool.Serialize());
        }

        /// <summary>
        /// A device with one element, one process data, one value presentation and one property, in
        /// the XML form the pool loads.
        /// </summary>
        const string Dvc =
            "<DVC A=\"DVC-1\" B=\"Sprayer\" C=\"1.0\" D=\"A00086000CE00000\" E=\"123\" F=\"01020304050607\" G=\"656E5000FF00FF\">" +
            "<DET A=\"DET-1\" B=\"1\" C=\"1\" D=\"Boom\" E=\"0\" F=\"0\"><DOR A=\"2\"/></DET>" +
            "<DPD A=\"2\" B=\"0074\" C=\"1\" D=\"8\" E=\"Area\" F=\"3\"/>" +
            "<DVP A=\"3\" B=\"0\" C=\"0.5\" D=\"1\" E=\"m2\"/>" +
            "<DPT A=\"4\" B=\"0043\" C=\"1\"/>" +
            "</DVC>";

        /// <summary>
        /// Joins strings as UTF-8, single bytes and byte arrays into one array; any other part
        /// type, an int for example, throws, so numbers are passed through BitConverter.
        /// </summary>
        static byte[] Concat(params object[] parts) => parts.SelectMany(p => p switch
        {
            string s => Encoding.UTF8.GetBytes(s),
            byte b => new[] { b },
            byte[] a => a,
            _ => throw new ArgumentException(),
        }).ToArray();

        [Fact]
        public void DeviceDescriptionIsLoadedAndWrittenInBinary()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Run under a culture that writes decimal commas, so the 0.5 scale must be read and
            // written the same whatever the culture; the earlier culture comes back in finally.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var pool = new TCObjectPool();
                pool.LoadFromXDocument(XDocument.Parse(Dvc));
                // Each object starts with its tag, and strings go as a length byte then the text,
                // for example 7 then Sprayer, 3 then 1.0.
                var expected = Concat((byte)0x61,
                    "DVC", new byte[] { 0, 0 }, (byte)7, "Sprayer", (byte)3, "1.0", BitConverter.GetBytes(0xA00086000CE00000ul), (byte)3, "123",
                    new byte[] { 1, 2, 3, 4, 5, 6, 7 }, new byte[] { 0x65, 0x6E, 0x50, 0x00, 0xFF, 0x00 }, (byte)0xFF,
                    "DET", new byte[] { 1, 0 }, (byte)1, (byte)4, "Boom", new byte[] { 0, 0, 0, 0, 1, 0, 2, 0 },
                    "DPD", new byte[] { 2, 0, 0x74, 0, 1, 8 }, (byte)4, "Area", new byte[] { 3, 0 },
                    "DVP", new byte[] { 3, 0 }, BitConverter.GetBytes(0), BitConverter.GetBytes(0.5f), (byte)1, (byte)2, "m2",
                    "DPT", new byte[] { 4, 0, 0x43, 0 }, BitConverter.GetBytes(1), (byte)0, new byte[] { 0xFF, 0xFF });
                Assert.Equal(expected, pool.CreateBinaryData());

                var taskData = new TCObjectPool();
                // The same device inside a task data root must give identical bytes, so the root
                // element adds nothing.
                taskData.LoadFromXDocument(XDocument.Parse(
                    "<ISO11783_TaskData VersionMajor=\"4\" VersionMinor=\"3\" DataTransferOrigin=\"1\">" + Dvc + "</ISO11783_TaskData>"));
                Assert.Equal(expected, taskData.CreateBinaryData());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CanFramesAreDecodedBySignal()
        {
            // A tab-separated row with the PGN, start position, bit length and SPN in the places
            // the loader reads, followed by twelve empty columns.
            string Row(string pgn, string pos, string length, string spn) =>
                string.Join("\t", new[] { pgn, "Label", "8", "ACR", pos, length, spn, "Name", "1", "0", "", "SLOT" }.Concat(Enumerable.Repeat("", 12)));
            // A header line, then the rows; positions are byte.bit counted from 1.
            var table = string.Join("\n", "PGN:\tLabel", Row("61444", "4", "16", "190"), Row("65248", "5", "32", "245"), Row("65248", "1.5", "4", "244"));
            var proxy = new IsoNetworkProxy();
            proxy.LoadSpnAndPgnFrom(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(table))));

            // An ImplementMessage is built only to split the CAN ID into source address and PGN
            // for the proxy.
            void Receive(uint canId, long data)
            {
                var frame = new ImplementMessage { CanId = canId };
                proxy.DecodeCanMessage(new IsoCanMessage { sa = frame.SourceAddress, pgn = (int)frame.Pgn, longdata = data });
            }
            // Shifting right by 8 puts 0x2B in byte 3 and 0x1A in byte 4 (counted from 0, low byte
            // first), so position 4 for 16 bits reads 0x1A2B; the ID gives PGN 0xF004, that is
            // 61444, from source 0x17.
            Receive(0x0CF00417, 0x0000_1A2B_0000_0000 >> 8);
            // Bytes 4 to 7 hold 0x87654321, read at position 5 for 32 bits; byte 0 is 0xA0, whose
            // upper four bits at position 1.5 read 0xA.
            Receive(0x18FEE017, unchecked((long)0x8765_4321_0000_00A0));

            // Decoded values are kept per source address in a private table, reached by
            // reflection.
            var controllers = (Dictionary<byte, IsoCF>)typeof(IsoNetworkProxy).GetField("cfTable", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy);
            var values = controllers[0x17].spnValueTable;
            Assert.Equal(0x1A2B, values[190].value);
            Assert.Equal(0x87654321, values[245].value);
            Assert.Equal(0xA, values[244].value);
        }

        [Fact]
        public void CanIdCarriesPriorityGroupAndAddresses()
        {
            // Priority is bits 26 to 28, giving 6; PDU format 0xEA is below 0xF0, so the next
            // byte, 0xFF, is the destination and the PGN is 0xEA00; the low byte is the source.
            var message = new ImplementMessage { CanId = 0x18EAFF80 };
            Assert.Equal((6, 0xEA00u, 0xFF, 0x80), (message.Priority, message.Pgn, message.DestinationAddress, message.SourceAddress));
            // PDU format 0xFE is 0xF0 or above, so the next byte belongs to the PGN, 0xFEF1, and
            // the destination reads as 0xFF.
            message.CanId = 0x18FEF180;
            Assert.Equal((0xFEF1u, 0xFF), (message.Pgn, message.DestinationAddress));

            // With the data page bit set, a PDU format below 0xF0 still carries the destination.
            message.CanId = 0x19EA2580;
            // The data page bit adds 0x10000 to the PGN.
            Assert.Equal((0x1EA00u, 0x25), (message.Pgn, message.DestinationAddress));
            // Setting the ID and reading it back gives the same value.
            Assert.Equal(0x19EA2580u, message.CanId);
        }
    }
}
