/*
 * Another user's profile response: base user data, body list, room list, friend status and a
 * follow byte. Data's helpers find the main body by userbase.main_body_id, and reach a room
 * through a body's room_id.
 */
using System;
using Game;

[Serializable]
/// <summary>
/// 他ユーザ情報
/// </summary>
public class OtherUserData : ErrorCode
{
    public Data data;

    [Serializable]
    public class Data
    {
        public UserData.UserBase            userbase;
        public Proto.User.BodyList.List[]   body_list;
        public Proto.Room.RoomListData.Room[] room_list;
        public FriendStatus                 friend;
        public byte                           follow;

        public Proto.User.BodyList.List GetMainIdList()
        {
            return GetBodyList(userbase.main_body_id);
        }

        public Proto.Room.RoomListData.Room GetMainIdRoomList()
        {
            // Passes the main body id, not a room id; GetRoomList maps it to a room through that
            // body.
            return GetRoomList(userbase.main_body_id);
        }


        public Proto.User.BodyList.List GetBodyList(int id)
        {
            // Linear scan returning the first body whose body_id matches, or null when none does.
            foreach (var body in body_list)
            {
                if (body.body_id == id)
                {
                    return body;
                }
            }
            return null;
        }

        public Proto.Room.RoomListData.Room GetRoomList(int id)
        {
            var bodyList = GetBodyList(id);
            foreach (var room in room_list)
            {
                if (room.id == bodyList.room_id)
                {
                    return room;
                }
            }
            return null;
        }
    }
}
