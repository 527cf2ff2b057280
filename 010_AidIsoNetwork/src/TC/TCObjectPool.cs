/*
 * Holds the device description objects decoded from an ISO-XML DVC tree. Each object sits in a
 * list in decoding order and in a dictionary under a temporary key that a running counter hands
 * out. LoadFromXDocument clears the pool, rebuilds the tree by recursing over the XML elements,
 * and then links objects for display through their object IDs. CreateBinaryData walks the same
 * tree depth first and appends each object's bytes. Two static helpers format a byte array either
 * as C source or as numbered hex text lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.Linq;

namespace Aid.IsoNetwork.TC
{

    /// <summary>
    /// DD Objects を管理するクラス．
    /// </summary>
    public class TCObjectPool
    {
        /// <summary>
        /// This is the next temporary key. ClearDescriptions resets it to 0, and each
        /// AddDescriptions call raises it by one, so keys follow registration order.
        /// </summary>
        private int _Key;

        /// <summary>
        /// DDOP の DVC (Device) 情報グループへのエントリポイント．
        /// </summary>
        public List<TCObject> DeviceDescriptionList
        {
            get
            {
                return this._DeviceDescriptionList;
            }
        }

        /// <summary>
        /// DDOP の DVC (Device) 情報のルートオブジェクト．
        /// </summary>
        private TCObject _DeviceDescription;
        public TCObject DeviceDescriptionRoot
        {
            get
            {
                return this._DeviceDescription;
            }
            set
            {
                this._DeviceDescription = value;
            }
        }

    /* Device Description */
    /// <summary>
    /// DVC (Device) 情報のリスト．
    /// </summary>
    private List<TCObject> _DeviceDescriptionList = new List<TCObject>();

    /// <summary>
    /// DVC (Device) 情報のルックアップテーブル．
    /// </summary>
    private Dictionary<int, TCObject> _DeviceDescription_PoolObjects = new Dictionary<int, TCObject>();

        /// <summary>
        /// A new pool holds a single empty Device under key 0 as its root, and the counter then
        /// stands at 1.
        /// </summary>
        public TCObjectPool()
        {
            TCObject comp = new Device(_Key);
            this.AddDescriptions(comp);
            comp.Parent = null;
            comp.ParentForDisplay = null;
            this._DeviceDescription = comp;
        }

        /// <summary>
        /// 指定されたサイズの変数に byte 配列データを C言語 のソースコードとして書きこむ．
        /// </summary>
        /// <returns></returns>
        public static string CreateCSourceFromByteArray(string sizeDescription, string varName, byte[] byteArray)
        {
            // For sizeDescription "SZ", varName "v" and bytes {1, 171}, the result is "#define SZ
            // 2", then "const uint8_t v[SZ] = {", then a tab and "0x01, 0xab", then "};". An empty
            // array gives a size of 0 and a blank line between the braces.
            var sb = new StringBuilder();

            sb.AppendFormat("#define {0} {1}", sizeDescription, byteArray.Length);
            sb.AppendLine();

            sb.AppendFormat("const uint8_t {0}[{1}] = {{", varName, sizeDescription);
            sb.AppendLine();

            var isFirst = true;
            foreach (var i in byteArray)
            {
                if (isFirst)
                {
                    sb.AppendFormat("\t0x{0:x02}", i);
                    isFirst = false;
                }
                else
                {
                    sb.AppendFormat(", 0x{0:x02}", i);
                }
            }
            sb.AppendLine();

            sb.AppendLine("};");

            return sb.ToString();
        }

        /// <summary>
        /// Seven bytes go on each line, and each line begins with its own index in two-digit hex.
        /// For 9 bytes the result is "00" followed by bytes 0 to 6, then "01" followed by bytes 7
        /// and 8. When the length is a multiple of 7, the final AppendLine leaves an extra empty
        /// line.
        /// </summary>
        public static string CreateTPTextFromByteArray(byte[] byteArray)
        {
            var linecount = 0;
            var sb = new StringBuilder();
            for (var i = 0; i < byteArray.Length; i++)
            {
                if (i % 7 == 0)
                {
                    sb.AppendFormat("{0:X02}", linecount);
                }
                var b = byteArray[i];
                sb.AppendFormat(" {0:X02}", b);
                if (i % 7 == 6)
                {
                    sb.AppendLine();
                    linecount++;
                }
            }
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// オブジェクトを作成するときに関連付けられる一時 ID をリセットし，すべての DVC (Device) 情報をクリアする．
        /// </summary>
        private void ClearDescriptions()
        {
            // The root is set to null as well, so until a new tree is decoded, CreateBinaryData
            // has no root to start from.
            this._Key = 0;
            this._DeviceDescriptionList.Clear();
            this._DeviceDescription_PoolObjects.Clear();
            this._DeviceDescription = null;
        }

        /// <summary>
        /// ひとつのオブジェクトを利用できるオブジェクトリストへ登録する．
        /// </summary>
        /// <param name="desc"></param>
        private void AddDescriptions(TCObject desc)
        {
            if (desc == null)
                throw new ArgumentException();
            // The dictionary Add throws on a repeated key. Keys come from the ever-rising counter,
            // so they do not repeat within one load.
            this._DeviceDescriptionList.Add(desc);
            this._DeviceDescription_PoolObjects.Add(desc.Key, desc);
            ++this._Key;
        }

        /// <summary>
        /// DDOP の XML ドキュメントを読み込む．
        /// </summary>
        /// <param name="document">Device Element ノードのルート．</param>
        public void LoadFromXDocument(XDocument document)
        {
            // The DVC element is the root, or the first one under an ISO11783_TaskData root;
            // without one the pool keeps what it had, the nodes are not cleared, and nothing is
            // reported.
            XElement element = document.Element("DVC") ?? document.Root?.Element("DVC");
            if (element == null)
                return;
            // Clearing first restarts the keys at 0, so the decoded DVC gets key 0, just as the
            // constructor's device did.
            this.ClearDescriptions();
            this._DeviceDescription = this.DecodeNodeList(element);
            // Linking runs only after the whole tree is registered, because parent and reference
            // lookups by object ID need every object in the list.
            this.RestoreDisplayingRelations();
        }

        /// <summary>
        /// UI 表示用の ChildrenForDisplay を設定する．
        /// </summary>
        private void RestoreDisplayingRelations()
        {
            // This pass adds nothing to Children. It only fills ChildrenForDisplay from object
            // IDs, which can link objects that are not nested in the XML.
            foreach (TCObject desc in this._DeviceDescriptionList)
            {
                desc.ChildrenForDisplay.Clear();
                switch (desc.TableID)
                {
                    case "DET":
                        // The DVC is registered first and its ObjectID is 0, so a DET whose
                        // ParentObjectID is 0 is shown under the device, since
                        // GetDescriptionByObjectID returns the first match.
                        ushort parentObjectId = ((DeviceElement)desc).ParentObjectID;
                        TCObject parent = this.GetDescriptionByObjectID(parentObjectId);
                        if (parent != null)
                            parent.ChildrenForDisplay.Add(desc);
                        foreach (ushort key in ((DeviceElement)desc).DOR)
                        {
                            TCObject child = this.GetDescriptionByObjectID(key);
                            if (child != null)
                                desc.ChildrenForDisplay.Add(child);
                        }
                        break;
                    case "DPD":
                        // The referenced object is attached only when it is a
                        // DeviceValuePresentation. An ID that points at some other kind of object,
                        // or at nothing, leaves the DPD with no display child.
                        ushort processDataPresentationId = ((DeviceProcessData)desc).DeviceValuePresentationObjectID;
                        TCObject processDataPresentation = this.GetDescriptionByObjectID(processDataPresentationId);
                        if (processDataPresentation != null && processDataPresentation is DeviceValuePresentation)
                        {
                            desc.ChildrenForDisplay.Add(processDataPresentation);
                            break;
                        }
                        break;
                    case "DPT":
                        ushort propertyPresentationId = ((DeviceProperty)desc).DeviceValuePresentationObjectID;
                        TCObject propertyPresentation = this.GetDescriptionByObjectID(propertyPresentationId);
                        if (propertyPresentation != null && propertyPresentation is DeviceValuePresentation)
                        {
                            desc.ChildrenForDisplay.Add(propertyPresentation);
                            break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// XML を解析して DVC 情報ツリーを生成する．
        /// </summary>
        /// <param name="elem">解析対象の XElement</param>
        /// <returns>生成した DVC 情報ツリーのルートオブジェクト</returns>
        private TCObject DecodeNodeList(XElement elem)
        {
            TCObject t = null;
            // Only DVC, DET, DPD, DPT and DVP produce objects. Any other element returns null and
            // its subtree is not visited, which is how DOR children are left to DeviceElement
            // itself.
            switch (elem.Name.LocalName)
            {
                case "DVC":
                    t = new Device(this._Key, elem);
                    break;
                case "DET":
                    t = new DeviceElement(this._Key, elem);
                    break;
                case "DPD":
                    t = new DeviceProcessData(this._Key, elem);
                    break;
                case "DPT":
                    t = new DeviceProperty(this._Key, elem);
                    break;
                case "DVP":
                    t = new DeviceValuePresentation(this._Key, elem);
                    break;
            }

            if (t != null)
            {
                // The object is registered before its children, so keys and list order follow a
                // depth-first pre-order. For example, DVC gets 0, its first DET gets 1 and that
                // DET's first child gets 2.
                this.AddDescriptions(t);
                // Elements covers only direct children, so a grandchild is decoded once, through
                // its own parent.
                if (elem.Elements() != null)
                {
                    foreach (XElement childElem in elem.Elements())
                    {
                        TCObject c = this.DecodeNodeList(childElem);
                        if (c != null)
                        {
                            // Children holds the XML nesting used for serialization. It is
                            // separate from ChildrenForDisplay, which is built from object IDs.
                            c.Parent = t;
                            t.Children.Add(c);
                        }
                    }
                }
            }

            return t;
        }

        /// <summary>
        /// Key が key のデバイス記述オブジェクトを返す．
        /// </summary>
        /// <param name="key">検索する iso dd obj の Key</param>
        /// <returns>該当する iso dd obj．見つからない場合は null．</returns>
        public TCObject GetDescriptionByKey(int key)
        {
            if (this._DeviceDescription_PoolObjects.ContainsKey(key))
                return this._DeviceDescription_PoolObjects[key];

            return null; // Not Found.
        }

        /// <summary>
        /// ObjectID が objectID のデバイス記述オブジェクトを返す．
        /// </summary>
        /// <param name="objectID">検索する iso dd obj の ObjectID．</param>
        /// <returns>該当する iso dd obj．見つからない場合は null．</returns>
        public TCObject GetDescriptionByObjectID(ushort objectID)
        {
            // This is a linear scan in decoding order. Count walks the whole list before First
            // returns the earliest object with that ID.
            IEnumerable<TCObject> retValue = from desc in this._DeviceDescriptionList
                                             where desc.ObjectID == objectID
                                             select desc;
            if (0 < retValue.Count<TCObject>())
                return retValue.First<TCObject>();

            return null; // Not Found.
        }

        /// <summary>
        /// DDOP のシリアライズされたバイナリデータを返す．
        /// </summary>
        /// <returns></returns>
        public byte[] CreateBinaryData()
        {
            int objectId = 0;
            var binaryData = new List<byte>();

            binaryData.Add((byte)97);
            // One counter is passed by ref through every object's AppendBinaryData for the whole
            // walk.
            AppendBinaryData(_DeviceDescription, binaryData, ref objectId);

            return binaryData.ToArray();
        }

        /// <summary>
        /// The object's own bytes come first and then each child in turn, recursively. This is the
        /// same pre-order in which DecodeNodeList registered them.
        /// </summary>
        static void AppendBinaryData(TCObject deviceObject, List<byte> binaryData, ref int objectId)
        {
            deviceObject.AppendBinaryData(binaryData, ref objectId);
            foreach (TCObject child in deviceObject.Children)
            {
                AppendBinaryData(child, binaryData, ref objectId);
            }
        }
    }
}
