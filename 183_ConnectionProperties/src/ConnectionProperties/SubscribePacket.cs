/*
 * Builds the body of an MQTT subscribe or unsubscribe packet from text settings, and reads a
 * received packet's remaining bytes into payload. EncodePacket parses the separator-delimited
 * topic filters and the comma-separated QoS list and checks both. It then writes an optional
 * version 5 property block, followed by each filter, plus an options byte when subscribing.
 * ReadPayload reads from the packet it is given but stores the result in this object's payload.
 */
using System;

namespace ConnectionProperties {
    internal sealed class SubscribePacket : MqttPacket {
        public string GetTopicFilter() {
            return topicFilterText;
        }

        public string[] GetTopicFilters() {
            return this.topicFilters;
        }

        public int[] GetQoSLevels() {
            return qosLevels;
        }

        public byte[] GetPayload() {
            return payload;
        }

        public void ReadPayload(MqttPacket packet) {
            int length = packet.GetRemainingLength();
            // Skips the two-byte packet identifier and subtracts it from the remaining length.
            packet.ReadUInt16();
            length -= 2;
            if (isVersion5) {
                int start = packet.GetPosition();
                int propertiesLength = packet.ReadVariableInt();
                if (propertiesLength > 0) {
                    packet.ReadBytes(propertiesLength);
                }

                // The position difference counts the variable-length prefix as well as the
                // properties. A 3-byte property block with a one-byte prefix removes 4, so a
                // remaining length of 10 leaves 10 - 2 - 4 = 4 payload bytes.
                length -= packet.GetPosition() - start;
            }

            payload = packet.ReadBytes(length);
        }

        public void Decode(MqttPacket packet) {
            this.ReadPayload(packet);
        }

        private string[] ParseTopicFilters(string text, string delimiter) {
            if (text == null || text.Length == 0) {
                throw new PgpException(503, "Must supply at least one topic filter.");
            }

            string[] filters = SplitString(text, delimiter);
            for (int i = 0; i < filters.Length; i++) {
                ValidateTopicFilter(filters[i]);
            }

            return filters;
        }

        private int[] ParseQoSLevels(string text) {
            string[] parts = StringUtil.Split(text, ",", true, false);
            int[] levels = new int[parts.Length];
            for (int i = 0; i < levels.Length; i++) {
                levels[i] = StringUtil.ParseInt(parts[i]);
                if (levels[i] > 2 || levels[i] < 0) {
                    throw new PgpException(505, "Invalid QoS '" + levels[i] + "' in '" + text + "'; must be 0, 1, or 2.");
                }
            }

            return levels;
        }

        private string[] SplitString(string text, string delimiter) {
            ObjectList parts = new ObjectList();
            int index;
            // Empty pieces are dropped. Splitting "a,,b" on "," keeps "a", then finds the
            // delimiter at index 0 and only strips it, ending with ["a", "b"]. A leading or
            // trailing delimiter likewise adds nothing.
            while ((index = text.IndexOf(delimiter, System.StringComparison.Ordinal)) >= 0) {
                if (index > 0) {
                    parts.Add((object) StringUtil.Substring(text, 0, index));
                    text = StringUtil.SubstringFrom(text, index);
                }

                text = StringUtil.SubstringFrom(text, delimiter.Length);
            }

            if (text.Length > 0) {
                parts.Add((object) text);
            }

            return (string[]) parts.ToArray(typeof(string));
        }

        private void ValidateTopicFilter(string filter) {
            // The length is measured in UTF-8 bytes, so a filter with fewer than 65535 characters
            // can still exceed the limit.
            int length = StringUtil.GetUtf8Bytes(filter).Length;
            if (length < 1 || length > 65535) {
                throw new PgpException(503, "Topic filter must be between '1' and '65535' characters long.");
            }

            if (filter.Contains("#")) {
                if (filter.Length == 1) {
                    return;
                }

                int index = filter.IndexOf("#", System.StringComparison.Ordinal);
                // '#' must be the last character and must follow '/', as in "a/#"; "a#" and "#/a"
                // fail. The && keeps filter[index - 1] from being read when '#' is the first
                // character.
                if (!(filter.Length - 1 == index && filter[index - 1] == '/')) {
                    throw new PgpException(503, "Invalid usage of '#' wildcard in topic filter.");
                }
            }

            char[] chars = filter.ToCharArray();
            int count = chars.Length;
            for (int i = 0; i < count; i++) {
                // Zero stands for a missing neighbour, so '+' must fill a whole level: "+/a",
                // "a/+/b" and "a/+" pass, while "a+" fails.
                int previous = i - 1 < 0 ? 0 : chars[i - 1];
                int next = i + 1 >= count ? 0 : chars[i + 1];
                if (chars[i] == '+') {
                    if (!((previous == '/' || previous == 0) && (next == '/' || next == 0))) {
                        throw new PgpException(503, "Invalid usage of '+' wildcard in topic filter.");
                    }
                }
            }
        }

        public override byte[] EncodePacket() {
            // The body is built only while GetRemainingLength is negative; otherwise the base
            // encoding is used as it stands.
            if (GetRemainingLength() < 0) {
                bool withQoS = !this.isUnsubscribe;
                if (isVersion5) {
                    SshPacket properties = new SshPacket();
                    StringList names = new StringList();
                    StringList values = new StringList();
                    if (subscriptionIdentifier > 0) {
                        names.Add("SubscriptionIdentifier");
                        values.AddInt(subscriptionIdentifier);
                    }

                    MqttClient.WriteProperties(properties, names, values);
                    WriteBytes(properties.GetBytes());
                }

                this.topicFilters = this.ParseTopicFilters(topicFilterText, separator);
                qosLevels = ParseQoSLevels(qosText);
                if (withQoS && this.topicFilters.Length != qosLevels.Length) {
                    // A single QoS value applies to every filter: filters "a" and "b/#" with QoS
                    // "1" become [1, 1], while two filters with "0,1,2" throw 202.
                    if (qosLevels.Length == 1) {
                        int level = qosLevels[0];
                        qosLevels = new int[this.topicFilters.Length];
                        for (int i = 0; i < this.topicFilters.Length; i++) {
                            qosLevels[i] = level;
                        }
                    } else {
                        throw new PgpException(202,
                            "Topic filter count must match requested topic QoS value count.");
                    }
                }

                if (isVersion5 && withQoS) {
                    if (subscriptionOptions.Length > 0 && subscriptionOptions.Length != this.topicFilters.Length) {
                        throw new PgpException(202,
                            "Subscription options count must match topic filters count.");
                    }
                }

                for (int i = 0; i < this.topicFilters.Length; i++) {
                    WriteString(this.topicFilters[i]);
                    if (withQoS) {
                        if (subscriptionOptions.Length > i) {
                            // & binds before |, so the QoS is masked to two bits and the options
                            // are OR'd in: QoS 2 with option 4 writes 6.
                            this.WriteByte(qosLevels[i] & 3 | subscriptionOptions[i]);
                        } else {
                            this.WriteByte(qosLevels[i] & 3);
                        }
                    }
                }
            }

            return base.EncodePacket();
        }
    }
}
