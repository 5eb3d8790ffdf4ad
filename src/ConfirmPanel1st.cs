/*
 * Sets the first activation panel's layout from the account's active state. State 1 asks for a
 * number (input and next shown), state 2 asks to verify the attached number (switch and verify
 * shown), and state 3 asks to accept it (switch and accept shown). Other states change neither
 * buttons nor text. Separately, is_voucher 1 hides the close button and any other value shows it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanel1st : MonoBehaviour
{
    public TMP_Text contentText;
    public Button switchNumbers;
    public Button accept;
    public Button verify;
    public Button next;
    public Button close;
    public TMP_InputField inputNumbers;
    public TMP_Text errorText;

    /// <summary>
    /// numbers is only used in the state 2 and 3 texts. A null value there leaves the bold slot
    /// empty, because string.Format renders null arguments as empty text.
    /// </summary>
    public void SetInputStyleByActiveState(int state, int isVoucher, string numbers = null)
    {
        switch (state)
        {
            case 1:
                ChangeContentText(1, numbers);
                switchNumbers.gameObject.SetActive(false);
                accept.gameObject.SetActive(false);
                verify.gameObject.SetActive(false);
                next.gameObject.SetActive(true);
                inputNumbers.gameObject.SetActive(true);
                break;

            case 2:
                ChangeContentText(2, numbers);
                switchNumbers.gameObject.SetActive(true);
                accept.gameObject.SetActive(false);
                verify.gameObject.SetActive(true);
                next.gameObject.SetActive(false);
                inputNumbers.gameObject.SetActive(false);
                break;

            case 3:
                ChangeContentText(3, numbers);
                switchNumbers.gameObject.SetActive(true);
                accept.gameObject.SetActive(true);
                verify.gameObject.SetActive(false);
                next.gameObject.SetActive(false);
                inputNumbers.gameObject.SetActive(false);
                break;

            default:
                break;
        }

        if (isVoucher == 1)
        {
            close.gameObject.SetActive(false);
        }
        else
        {
            close.gameObject.SetActive(true);
        }
    }



    /// <summary>
    /// Writes the fixed message for the state, with numbers placed inside the bold tag. An unknown
    /// state keeps whatever text was there before.
    /// </summary>
    private void ChangeContentText(int state, string numbers = null)
    {
        switch (state)
        {
            case 1:
                contentText.text = "Tài khoản của bạn hiện chưa liên kết đến số điện thoại nào. Để đảm bảo an toàn cho tài khoản, vui lòng nhập số điện thoại của bạn.";
                break;

            case 2:
                contentText.text = string.Format("Tài khoản của bạn đang được liên kết đến SĐT <b>{0}</b>. Số điện thoại này đã được sử dụng trước đó, vui lòng xác thực lại đây là số của bạn.", numbers);
                break;

            case 3:
                contentText.text = string.Format("Tài khoản của bạn đang được liên kết đến SĐT <b>{0}</b>. Vui lòng xác nhận lại đây là số điện thoại của bạn.", numbers);
                break;

            default:
                break;
        }
    }
}
