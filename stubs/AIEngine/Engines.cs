// Stands in for the engines' work behind their HTTP paths: activation, the camera area, the camera frame
// (an image file), teaching and recognition. Recognition rule, no model: YouyouV2 is given a weight and
// answers the taught goods whose taught weight lies within a quarter of it, nearest first; Chuangzhilian is
// given only the camera frame and answers the goods taught on the same frame, latest first.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AIEngine
{
    /// <summary>The camera: the frame is the image file as it is now (a grey frame without one).</summary>
    class Camera
    {
        readonly string file;

        public Camera(string file)
        {
            this.file = file;
        }

        public byte[] Frame()
        {
            if (!string.IsNullOrEmpty(file))
                return File.ReadAllBytes(file);
            using (var bmp = new Bitmap(640, 480))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.Gray);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        public static string Md5(byte[] bytes)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2")));
        }
    }

    /// <summary>What an engine keeps: activation, area, taught goods; written to the data file when one is named.</summary>
    class Learned
    {
        public string ActivateCode;
        public JObject Area;
        public JArray Marks = new JArray();

        [JsonIgnore] public string File;

        public static Learned Load(string file)
        {
            var l = file != null && System.IO.File.Exists(file) ? JsonConvert.DeserializeObject<Learned>(System.IO.File.ReadAllText(file)) : new Learned();
            l.File = file;
            return l;
        }

        public void Save()
        {
            if (File != null)
                System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>YouyouV2: POST /grpc/init, /grpc/activate, /grpc/ai/matching, /grpc/ai/mark, /grpc/uninit; GET/POST /grpc/camera/area, /grpc/study/data; GET /grpc/camera/image.</summary>
    class YouyouV2Engine : IEngine
    {
        readonly Camera camera;
        readonly Learned learned;
        bool initialised;
        /// <summary>The weight each recognition was asked with, by its IdentifyID.</summary>
        readonly Dictionary<string, int> identified = new Dictionary<string, int>();
        int nextId;

        public YouyouV2Engine(Camera camera, string data)
        {
            this.camera = camera;
            learned = Learned.Load(data);
            if (learned.Area == null)
                learned.Area = new JObject { ["leftTopX"] = 0, ["leftTopY"] = 0, ["rightTopX"] = 640, ["rightTopY"] = 0, ["rightBottomX"] = 640, ["rightBottomY"] = 480, ["leftBottomX"] = 0, ["leftBottomY"] = 480 };
        }

        static JObject Status(int code, string msg) => new JObject { ["code"] = code, ["msg"] = msg };

        public Reply Serve(string method, string path, string query, string body)
        {
            var req = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
            switch (method + " " + path)
            {
                case "POST /grpc/init":
                    if (string.IsNullOrEmpty(learned.ActivateCode))
                        return Reply.Json(Status(0, "设备未激活"));
                    initialised = true;
                    return Reply.Json(Status(1, ""));
                case "POST /grpc/activate":
                    var key = (string)req.SelectToken("activateInfo.cdKey");
                    if (string.IsNullOrEmpty(key))
                        return Reply.Json(Status(0, "激活码为空"));
                    learned.ActivateCode = key;
                    learned.Save();
                    initialised = true;
                    return Reply.Json(Status(1, ""));
                case "POST /grpc/uninit":
                    initialised = false;
                    return Reply.Json(Status(1, ""));
            }
            if (!initialised)
                return Reply.Json(new JObject { ["status"] = Status(0, "未初始化"), ["code"] = 0, ["msg"] = "未初始化" });
            switch (method + " " + path)
            {
                case "GET /grpc/camera/area":
                    using (var bmp = new Bitmap(new MemoryStream(camera.Frame())))
                        return Reply.Json(new JObject { ["status"] = Status(1, ""), ["cameraAreaInfo"] = learned.Area, ["totalWidth"] = bmp.Width, ["totalHeight"] = bmp.Height });
                case "POST /grpc/camera/area":
                    if (!(req["cameraAreaInfo"] is JObject area))
                        return Reply.Json(Status(0, "缺少识别区域"));
                    learned.Area = area;
                    learned.Save();
                    return Reply.Json(Status(1, ""));
                case "GET /grpc/camera/image":
                    return Reply.Json(new JObject { ["status"] = Status(1, ""), ["imgData"] = Convert.ToBase64String(camera.Frame()) });
                case "POST /grpc/ai/matching":
                    return Reply.Json(Match(Grams(req["Weight"] ?? req["weight"]), (int?)(req["Count"] ?? req["count"]) ?? 5));
                case "POST /grpc/ai/mark":
                    int weight;
                    var code = (string)req.SelectToken("plu.code");
                    if (string.IsNullOrEmpty(code) || !identified.TryGetValue((string)req["identifyID"] ?? "", out weight))
                        return Reply.Json(Status(0, "识别记录不存在"));
                    learned.Marks.Add(new JObject { ["code"] = code, ["weight"] = weight });
                    learned.Save();
                    return Reply.Json(Status(1, ""));
                case "GET /grpc/study/data":
                    var study = learned.Marks.ToString(Formatting.None);
                    return Reply.Json(new JObject { ["status"] = Status(1, ""), ["studyData"] = study, ["studyDataMd5"] = Camera.Md5(Encoding.UTF8.GetBytes(study)) });
                case "POST /grpc/study/data":
                    var text = (string)req["StudyData"] ?? "";
                    var sum = (string)req["StudyDataMd5"];
                    if (!string.IsNullOrEmpty(sum) && !string.Equals(sum, Camera.Md5(Encoding.UTF8.GetBytes(text)), StringComparison.OrdinalIgnoreCase))
                        return Reply.Json(Status(0, "学习数据校验失败"));
                    var marks = JArray.Parse(text);
                    if ((int?)req["Mode"] == 0)
                        learned.Marks = marks;
                    else
                        foreach (var m in marks)
                            learned.Marks.Add(m);
                    learned.Save();
                    return Reply.Json(Status(1, ""));
            }
            return Reply.Empty(404);
        }

        static int Grams(JToken weight)
        {
            double w;
            return weight != null && double.TryParse(weight.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out w) ? (int)Math.Round(w) : 0;
        }

        JObject Match(int weight, int count)
        {
            var id = (++nextId).ToString();
            identified[id] = weight;
            var plus = learned.Marks.Select(m => new { code = (string)m["code"], diff = Math.Abs((int)m["weight"] - weight) })
                .Where(m => weight > 0 && m.diff * 4 <= weight)
                .OrderBy(m => m.diff).Select(m => m.code).Distinct().Take(count)
                .Select(c => new JObject { ["code"] = c, ["name"] = c });
            return new JObject { ["status"] = Status(1, ""), ["identifyID"] = id, ["pluList"] = new JArray(plus) };
        }
    }

    /// <summary>Chuangzhilian: GET/POST /register, POST /update-config, /update-classifier, GET/POST /config/image-crop,
    /// GET /predict-product-names, /camera-images, POST /prediction-feedback-name, /save, GET
    /// /dynamic-mappings/export/metadata, POST /delete-dynamic-mapping/{name}.</summary>
    class ChuangzhilianEngine : IEngine
    {
        readonly Camera camera;
        readonly Learned learned;
        bool configured;
        /// <summary>The frame of the last prediction, which a feedback names.</summary>
        string predicted;

        public ChuangzhilianEngine(Camera camera, string data)
        {
            this.camera = camera;
            learned = Learned.Load(data);
            configured = !string.IsNullOrEmpty(learned.ActivateCode);
            if (learned.Area == null)
                learned.Area = new JObject { ["points"] = JArray.Parse("[{x:0,y:0},{x:640,y:0},{x:640,y:480},{x:0,y:480}]") };
        }

        static Reply Error(int code) => Reply.Json(new JObject { ["errorCode"] = code });

        string DeviceId => string.IsNullOrEmpty(learned.ActivateCode) ? "" : "CZL-" + Camera.Md5(Encoding.UTF8.GetBytes(learned.ActivateCode)).Substring(0, 12);

        public Reply Serve(string method, string path, string query, string body)
        {
            var req = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
            if (path == "/register")
            {
                if (method == "POST")
                {
                    if (!string.IsNullOrEmpty(learned.ActivateCode))
                        return Error(10002);
                    if (string.IsNullOrEmpty((string)req["registerKey"]))
                        return Error(10006);
                    learned.ActivateCode = (string)req["registerKey"];
                    learned.Save();
                }
                return Reply.Json(new JObject { ["errorCode"] = 0, ["deviceId"] = DeviceId });
            }
            if (string.IsNullOrEmpty(learned.ActivateCode))
                return Error(10009);
            if (method == "POST" && (path == "/update-config" || path == "/update-classifier"))
            {
                configured = true;
                return Reply.Empty(204);
            }
            if (!configured)
                return Error(10);
            if (path.StartsWith("/delete-dynamic-mapping/") && method == "POST")
            {
                var name = Uri.UnescapeDataString(path.Substring("/delete-dynamic-mapping/".Length));
                foreach (var m in learned.Marks.Where(m => (string)m["name"] == name).ToList())
                    m.Remove();
                learned.Save();
                return Reply.Empty(204);
            }
            switch (method + " " + path)
            {
                case "GET /config/image-crop":
                    return Reply.Json(new JObject { ["errorCode"] = 0, ["points"] = learned.Area["points"] });
                case "POST /config/image-crop":
                    if (!(req["points"] is JArray points) || points.Count != 4)
                        return Error(1);
                    learned.Area = new JObject { ["points"] = points };
                    return Reply.Empty(204);
                case "GET /predict-product-names":
                    predicted = Camera.Md5(camera.Frame());
                    var names = learned.Marks.Where(m => (string)m["frame"] == predicted).Reverse().Select(m => (string)m["name"]).Distinct().ToList();
                    return Reply.Json(new JObject { ["errorCode"] = 0, ["products"] = new JArray(names), ["hasPrediction"] = names.Count > 0 });
                case "GET /camera-images":
                    return new Reply { ContentType = "image/jpeg", Body = camera.Frame() };
                case "POST /prediction-feedback-name":
                    if (predicted == null || string.IsNullOrEmpty((string)req["name"]))
                        return Error(1);
                    learned.Marks.Add(new JObject { ["name"] = (string)req["name"], ["frame"] = predicted });
                    return Reply.Empty(204);
                case "POST /save":
                    learned.Save();
                    return Reply.Json(new JObject { ["errorCode"] = 0 });
                case "GET /dynamic-mappings/export/metadata":
                    return new Reply { ContentType = "application/octet-stream", Body = Encoding.UTF8.GetBytes(learned.Marks.ToString(Formatting.None)) };
            }
            return Reply.Empty(404);
        }
    }
}
