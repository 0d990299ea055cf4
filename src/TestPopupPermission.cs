/*
 * Drives an Android permission flow through an AndroidPermission helper. Init localizes the popup
 * text and wires the helper's callbacks once; it must run before any check. CheckPermission checks
 * one named permission. CheckPermissions shows the popup and requests only the denied entries of
 * permissions, and returns silently when none are denied. The already-checked callback hides the
 * popup and runs m_complete. A failed check quits the application, and a request result quits only
 * for denials listed in needPermissions.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestPopupPermission : MonoBehaviour
{
    public GameObject m_obj_popup;
    public Text m_text_top;
    public Text m_text_bottom;

    private AndroidPermission permissionCheck = null;
    /// <summary>
    /// Request codes handed to the helper: one for the single check, one for the batch request.
    /// </summary>
    const int SINGLE_PERMISSION = 0;
    const int MULTIPLE_PERMISSION = 1;

    public string permission;
    public string[] permissions;
    /// <summary>
    /// Names whose denial quits the app in OnRequestResult, matched by exact string equality.
    /// </summary>
    public string[] needPermissions;

    public UnityEngine.Events.UnityAction m_complete;

    /// <summary>
    /// 초기화 
    /// </summary>
    public void Init()
    {
        SystemLanguage language = Application.systemLanguage;
        // Only Korean gets Korean text; every other system language falls back to English.
        switch( language)
        {
            case SystemLanguage.Korean:
                m_text_top.text = "고객님의 사진과 파일에는 접근하지 않습니다.";
                m_text_bottom.text = "이 권한은 게임 저장 및 불러오기를 위해 필요한 권한입니다.";
                break;
            default:
                m_text_top.text = "Your photos and media is not accessible from the application.";
                m_text_bottom.text = "To save and continue the game, you should agree with this permission.";
                break;
        }
        
        // The null check makes repeated Init calls keep the first helper and its callbacks.
        if (this.permissionCheck == null)
        {
            this.permissionCheck = new AndroidPermission();
            this.permissionCheck.Init();
            this.permissionCheck.OnCheckExplainAction = OnCheckExplain;
            this.permissionCheck.OnCheckNonExplainAction = OnCheckNonExplain;
            this.permissionCheck.OnCheckAlreadyAction = OnCheckAlready;
            this.permissionCheck.OnCheckFailedAction = OnCheckFailed;
            this.permissionCheck.OnResultAction = OnRequestResult;
        }
    }

    public void CheckPermission()
    {
        // Does nothing before Init or when the permission name is empty.
        if (this.permissionCheck != null && !string.IsNullOrEmpty(permission))
        {
            this.permissionCheck.CheckPermission(this.permission, SINGLE_PERMISSION);
        }
    }

    public bool IsReadyPermissions()
    {
        // Calls the helper with no null check, so Init must have run. A null denied list and an
        // empty one both count as ready.
        string[] needs = this.permissionCheck.DeninedPermissions(this.permissions);
        if(needs != null)
        {
            if( needs.Length <= 0)
            {
                return true;
            }
            return false;
        }
        return true;
    }


    public void CheckPermissions()
    {
        if (this.permissionCheck != null && this.permissions != null)
        {
            string[] needs = this.permissionCheck.DeninedPermissions(this.permissions);
            if (needs != null)
            {
                if (needs.Length <= 0)
                {
                    return;
                }
                // The popup is shown before the request. It stays up until OnCheckAlready runs, or
                // a result arrives without any required denial.
                m_obj_popup.SetActive(true);
                this.permissionCheck.RequestPermissions(needs, MULTIPLE_PERMISSION);
            }
        }
    }

    public void OnCheckExplain(CheckEventArgs args)
    {
        if (this.permissionCheck != null)
        {
            // Both dialog strings here are Korean whatever language Init picked.
            this.permissionCheck.ShowDialog(args.permission, args.requestCode, "권한이 필수다.", "권한을 달라.");
        }
    }

    public void OnCheckNonExplain(CheckEventArgs args)
    {
        if (this.permissionCheck != null)
        {
            this.permissionCheck.ShowDialog(args.permission, args.requestCode, "권한 허락해주라", "Need allow permission.");
        }
    }

    public void OnCheckAlready(CheckEventArgs args)
    {
        m_obj_popup.SetActive(false);
        if(m_complete != null)
        {
            m_complete();
        }
    }


    public void OnCheckFailed(ErrorEventArgs errArgs)
    {
        // Any error from the helper's check ends the application outright.
        Application.Quit();
    }

    /// <summary>
    /// Quits only if a denied permission is in needPermissions; denials outside that list go on as
    /// if all were granted.
    /// </summary>
    public void OnRequestResult(ResultEventArgs args)
    {
        bool needQuit = false;
        if(args.denined.Length > 0)
        {
            // The inner break stops scanning needPermissions, and the outer break stops scanning
            // denials, at the first match.
            for(int i=0; i< args.denined.Length; i++)
            {
                for( int j=0; j < this.needPermissions.Length; j++)
                {
                    if(args.denined[i] == this.needPermissions[j])
                    {
                        needQuit = true;
                        break;
                    }
                }

                if( needQuit)
                {
                    break;
                }
            }

            if( needQuit)
            {
                Application.Quit();
            }

        }
        if(!needQuit)
        {
            // Here m_complete runs before the popup hides, the reverse of the order in
            // OnCheckAlready.
            if(m_complete != null)
            {
                m_complete();
            }
            m_obj_popup.SetActive(false);
        }
    }
}
