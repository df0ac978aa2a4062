/*
 * A modal login dialog. On confirm it reloads the administrator account through FormConfig.LoadAdm
 * into the static id and pwds fields and compares them with the typed text. A match sets
 * DialogResult to OK. A mismatch shows an error in the configured language and leaves the dialog
 * open.
 */
using MainPanel.Code;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MainPanel
{
    /// <summary>
    /// 管理员登录：账号与密码须与 Administrator.ini 一致 (FormConfig.LoadAdm)。
    /// </summary>
    public class AdministratorEnter : Form
    {
        public static string id;
        public static string pwds;

        public Label label1, label2;
        public TextBox IDtxb, Pwdtxb;
        public Button Enterbt;

        public AdministratorEnter()
        {
            FormLayout.Create(this);
            Text = "管理员";
            ClientSize = new Size(270, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            label1.Text = "账号"; label2.Text = "密码"; Enterbt.Text = "确定";
            Pwdtxb.PasswordChar = '*';
            FormLayout.Pairs(this, 1, label1, IDtxb, label2, Pwdtxb, null, Enterbt);
            AcceptButton = Enterbt;
            Enterbt.Click += Enterbt_Click;
        }

        private void Enterbt_Click(object sender, EventArgs e)
        {
            // Both fields are cleared before loading. If LoadAdm sets nothing, id stays empty and
            // the id != "" test refuses every login, even when both boxes are empty.
            id = ""; pwds = "";
            FormConfig.formConfig.LoadAdm();
            if (id != "" && IDtxb.Text == id && Pwdtxb.Text == pwds)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            switch (UserContrlHandle.SpecialFunConfig.Language)
            {
                case UserContrlHandle.MultyLanguage.Language_CHN:
                    MessageBox.Show("账号或密码错误!", "温馨提示");
                    break;
                case UserContrlHandle.MultyLanguage.Language_TW:
                    MessageBox.Show("帳號或密碼錯誤!", "溫馨提示");
                    break;
                case UserContrlHandle.MultyLanguage.Language_KOREAN:
                    MessageBox.Show("아이디 또는 비밀번호가 틀렸습니다!", "제시하다");
                    break;
                // Any language other than the three listed falls back to English.
                default:
                    MessageBox.Show("Wrong ID or password!", "TIPS");
                    break;
            }
        }
    }
}
