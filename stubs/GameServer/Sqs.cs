// Stand-in for Amazon SQS as the AWSSDK.SQS 4.x client speaks to it (AWS JSON 1.0 protocol): GetQueueUrl, ReceiveMessage and DeleteMessage on the clubs' queues.
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Sqs
    {
        /// <summary>Answers one call named by X-Amz-Target ("AmazonSQS.Operation") with (status, JSON body).</summary>
        public static Tuple<int, string> Handle(State state, string target, string body, Func<bool> running)
        {
            JObject j;
            try
            {
                j = body.Trim() == "" ? new JObject() : JObject.Parse(body);
            }
            catch (JsonException)
            {
                return Error("SerializationException", "The body is not JSON");
            }
            string op = target.Substring(target.LastIndexOf('.') + 1);
            string name = op == "GetQueueUrl" ? (string)j["QueueName"] : ((string)j["QueueUrl"] ?? "").TrimEnd('/').Split('/').Last();
            lock (state.Sync)
            {
                if (name == null || !state.Queues.ContainsKey(name))
                    return Error("QueueDoesNotExist", "The specified queue does not exist.");
            }
            switch (op)
            {
                case "GetQueueUrl":
                    return Ok(new JObject { ["QueueUrl"] = state.BaseUrl + "/queues/" + name });
                case "ReceiveMessage":
                    return Receive(state, name, j, running);
                case "DeleteMessage":
                    if (string.IsNullOrEmpty((string)j["ReceiptHandle"]))
                        return Error("ReceiptHandleIsInvalid", "The receipt handle is not valid.");
                    lock (state.Sync)
                    {
                        // As SQS does, a handle of a message already gone deletes nothing and succeeds.
                        state.Queues[name].RemoveAll(m => m.Receipt == (string)j["ReceiptHandle"]);
                        return Ok(new JObject());
                    }
                default:
                    return Error("InvalidAction", "The action " + op + " is not valid for this endpoint.");
            }
        }

        /// <summary>
        /// Hands out up to MaxNumberOfMessages visible messages, each hidden for VisibilityTimeout
        /// seconds (30 by default) under a new receipt handle; waits up to WaitTimeSeconds for one.
        /// </summary>
        static Tuple<int, string> Receive(State state, string name, JObject j, Func<bool> running)
        {
            // Out-of-range MaxNumberOfMessages, WaitTimeSeconds or VisibilityTimeout is clamped
            // here, where SQS refuses the request with an error. A missing VisibilityTimeout means
            // 30 seconds here, not the queue's own setting.
            int max = Math.Clamp((int?)j["MaxNumberOfMessages"] ?? 1, 1, 10);
            int hide = Math.Max(0, (int?)j["VisibilityTimeout"] ?? 30);
            DateTime until = DateTime.Now.AddSeconds(Math.Clamp((int?)j["WaitTimeSeconds"] ?? 0, 0, 20));
            while (true)
            {
                lock (state.Sync)
                {
                    DateTime now = DateTime.Now;
                    // Visible messages come back in the order they were added, as many as max
                    // allows. SQS standard queues keep no strict order and may return fewer than
                    // are visible.
                    var got = state.Queues[name].Where(m => m.VisibleAt <= now).Take(max).ToList();
                    if (got.Count > 0 || now >= until || !running())
                    {
                        var messages = new JArray();
                        foreach (var m in got)
                        {
                            m.Receipt = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
                            m.VisibleAt = now.AddSeconds(hide);
                            messages.Add(new JObject { ["MessageId"] = m.Id, ["ReceiptHandle"] = m.Receipt, ["MD5OfBody"] = State.Md5Hex(m.Body), ["Body"] = m.Body });
                        }
                        return Ok(new JObject { ["Messages"] = messages });
                    }
                }
                Thread.Sleep(100);
            }
        }

        static Tuple<int, string> Ok(JObject o)
        {
            return Tuple.Create(200, o.ToString(Formatting.None));
        }

        static Tuple<int, string> Error(string type, string message)
        {
            return Tuple.Create(400, new JObject { ["__type"] = "com.amazonaws.sqs#" + type, ["message"] = message }.ToString(Formatting.None));
        }
    }
}
