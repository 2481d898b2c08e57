using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 게임 내의 여러 컴포넌트 사이에 자료를 전송하거나, 보내거나 하는 오브젝트 입니다.
/// </summary>
public class Notification : Pool<Notification> {
	
	/// <summary>
	/// 메세지의 내용입니다.
	/// </summary>
	public string message;

	/// <summary>
	/// 메세지를 보낸 단말입니다.
	/// </summary>
	public GameObject sender;

	/// <summary>
	/// 메세지에 대한 별도의 정보를 포함합니다.
	/// </summary>
	public IDictionary userInfo = new Dictionary<string, object>();

	/// <summary>
	/// Resets every field before the object goes back to the pool, so a reused notification never
	/// carries the previous message, sender or userInfo entries.
	/// </summary>
	public override void Dispose() {
		message = null;
		sender = null;
		// A fresh dictionary rather than clearing, so anyone still holding the old userInfo keeps
		// their entries untouched.
		userInfo = new Dictionary<string, object>();
	}

	/// <summary>
	/// 발송할 메세지의 이름과 발송자를 기초로 새로운 알림 정보를 생성합니다.
	/// </summary>
	/// <returns>알림.</returns>
	/// <param name="message">알림을 송출할 메세지입니다.</param>
	/// <param name="sender">메세지의 발송자입니다.</param>
	public static Notification Instantiate(string message, GameObject sender) {
		// Takes an instance from the pool, which may be a reused one already reset by Dispose.
		Notification notification = Instantiate();
		
		notification.message = message;
		notification.sender = sender;
		
		return notification;
	}
}
