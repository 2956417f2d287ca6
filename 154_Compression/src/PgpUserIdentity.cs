/*
 * Holds a user ID packet and the signatures attached to it. The user ID is copied by its bytes
 * into a packet the instance owns, while signature objects are stored as given. CopyPackets hands
 * those stored signatures on in insertion order, and Clone builds an independent copy with new
 * packets for every signature.
 */
using System;

namespace Compression
{
    /// <summary>
    /// PgpUserIdentity 类封装 PGP 用户ID数据包及其相关的签名数据包。
    /// </summary>
    internal sealed class PgpUserIdentity : AmqpEndpoint, ICloneable
    {
        // 用户ID数据包。
        private UserIdPacket userInfo = new UserIdPacket();

        // 签名数据包的集合。
        private HeaderCollection packets = new HeaderCollection();

        /// <summary>
        /// PgpUserIdentity 类的构造函数。初始化用户ID数据包。
        /// </summary>
        public PgpUserIdentity()
        {
            userInfo.Reset();
        }

        /// <summary>
        /// 将给定用户ID数据包的内容复制到当前实例中。
        /// </summary>
        /// <param name="source">包含用户ID数据的对象（UserIdPacket类）。</param>
        internal void SetUserInfo(UserIdPacket source)
        {
            // Appends the source's body bytes, so the instance keeps no reference to source.
            userInfo.Append(source.GetBody(), source.GetLength());
        }

        /// <summary>
        /// 获取当前实例的用户ID数据包。
        /// </summary>
        /// <returns>返回用户ID数据包（UserIdPacket类）。</returns>
        public UserIdPacket GetUserInfo()
        {
            UserIdPacket result = userInfo;
            return result;
        }

        /// <summary>
        /// 将签名数据包添加到集合中。
        /// </summary>
        /// <param name="packet">要添加的对象（SignaturePacket类）。</param>
        public void AddPacket(SignaturePacket packet)
        {
            // The packet object itself is stored, so later changes the caller makes to it show up
            // here.
            packets.Add((object)packet);
        }

        /// <summary>
        /// 将当前实例的签名数据包复制到另一个集合中。
        /// </summary>
        /// <param name="target">目标集合（HeaderCollection类）。</param>
        public void CopyPackets(HeaderCollection target)
        {
            // References are appended to target after its existing items, in insertion order; no
            // copies are made.
            int index = 0;
            while (index < packets.Count)
            {
                Packet packet = (Packet)packets[index];
                target.Add(packet);
                index++;
            }
        }

        /// <summary>
        /// 创建当前实例的副本。
        /// </summary>
        /// <returns>返回当前实例的克隆（object类型）。</returns>
        public override object Clone()
        {
            PgpUserIdentity copy = new PgpUserIdentity();
            copy.SetUserInfo(userInfo);
            int index = 0;
            while (index < packets.Count)
            {
                // Each signature is rebuilt from its body bytes, so the clone shares no packet
                // objects with this instance.
                SignaturePacket packetCopy = new SignaturePacket();
                SignaturePacket original = (SignaturePacket)packets[index];
                packetCopy.Append(original.GetBody(), original.GetLength());
                copy.packets.Add(packetCopy);
                index++;
            }
            object result = copy;
            return result;
        }
    }
}
