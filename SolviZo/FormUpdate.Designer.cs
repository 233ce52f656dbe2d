namespace SolviZo
{
    partial class FormUpdate
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label Label_Version_Now;
        private System.Windows.Forms.Label Label_Version_New;
        private System.Windows.Forms.Label Label_Update_State;
        private System.Windows.Forms.Button button_UpdateCheck;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Label Label_Version_NowValue;
        private System.Windows.Forms.Label Label_Version_NewValue;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.Label_Version_Now = new System.Windows.Forms.Label();
            this.Label_Version_New = new System.Windows.Forms.Label();
            this.Label_Update_State = new System.Windows.Forms.Label();
            this.button_UpdateCheck = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.Label_Version_NowValue = new System.Windows.Forms.Label();
            this.Label_Version_NewValue = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Label_Version_Now
            // 
            this.Label_Version_Now.AutoSize = true;
            this.Label_Version_Now.Font = new System.Drawing.Font("微软雅黑", 15F);
            this.Label_Version_Now.Location = new System.Drawing.Point(45, 30);
            this.Label_Version_Now.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_Version_Now.Name = "Label_Version_Now";
            this.Label_Version_Now.Size = new System.Drawing.Size(112, 27);
            this.Label_Version_Now.TabIndex = 0;
            this.Label_Version_Now.Text = "当前版本：";
            // 
            // Label_Version_New
            // 
            this.Label_Version_New.AutoSize = true;
            this.Label_Version_New.Font = new System.Drawing.Font("微软雅黑", 15F);
            this.Label_Version_New.Location = new System.Drawing.Point(45, 80);
            this.Label_Version_New.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_Version_New.Name = "Label_Version_New";
            this.Label_Version_New.Size = new System.Drawing.Size(112, 27);
            this.Label_Version_New.TabIndex = 1;
            this.Label_Version_New.Text = "线上版本：";
            // 
            // Label_Update_State
            // 
            this.Label_Update_State.AutoSize = true;
            this.Label_Update_State.Font = new System.Drawing.Font("微软雅黑", 40F);
            this.Label_Update_State.Location = new System.Drawing.Point(4, 79);
            this.Label_Update_State.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_Update_State.Name = "Label_Update_State";
            this.Label_Update_State.Size = new System.Drawing.Size(0, 70);
            this.Label_Update_State.TabIndex = 2;
            // 
            // button_UpdateCheck
            // 
            this.button_UpdateCheck.Font = new System.Drawing.Font("微软雅黑", 15F);
            this.button_UpdateCheck.Location = new System.Drawing.Point(192, 152);
            this.button_UpdateCheck.Margin = new System.Windows.Forms.Padding(2);
            this.button_UpdateCheck.Name = "button_UpdateCheck";
            this.button_UpdateCheck.Size = new System.Drawing.Size(78, 41);
            this.button_UpdateCheck.TabIndex = 3;
            this.button_UpdateCheck.Text = "更新";
            this.button_UpdateCheck.UseVisualStyleBackColor = true;
            this.button_UpdateCheck.Click += new System.EventHandler(this.button_UpdateCheck_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Font = new System.Drawing.Font("微软雅黑", 15F);
            this.button_Cancel.Location = new System.Drawing.Point(274, 152);
            this.button_Cancel.Margin = new System.Windows.Forms.Padding(2);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(78, 41);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = "退出";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // Label_Version_NowValue
            // 
            this.Label_Version_NowValue.AutoSize = true;
            this.Label_Version_NowValue.Font = new System.Drawing.Font("微软雅黑", 15F);
            this.Label_Version_NowValue.Location = new System.Drawing.Point(160, 30);
            this.Label_Version_NowValue.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_Version_NowValue.Name = "Label_Version_NowValue";
            this.Label_Version_NowValue.Size = new System.Drawing.Size(0, 27);
            this.Label_Version_NowValue.TabIndex = 5;
            // 
            // Label_Version_NewValue
            // 
            this.Label_Version_NewValue.AutoSize = true;
            this.Label_Version_NewValue.Font = new System.Drawing.Font("微软雅黑", 15F);
            this.Label_Version_NewValue.Location = new System.Drawing.Point(160, 80);
            this.Label_Version_NewValue.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_Version_NewValue.Name = "Label_Version_NewValue";
            this.Label_Version_NewValue.Size = new System.Drawing.Size(0, 27);
            this.Label_Version_NewValue.TabIndex = 6;
            // 
            // FormUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(363, 209);
            this.Controls.Add(this.Label_Version_NewValue);
            this.Controls.Add(this.Label_Version_NowValue);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_UpdateCheck);
            this.Controls.Add(this.Label_Update_State);
            this.Controls.Add(this.Label_Version_New);
            this.Controls.Add(this.Label_Version_Now);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximumSize = new System.Drawing.Size(379, 248);
            this.MinimumSize = new System.Drawing.Size(379, 248);
            this.Name = "FormUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "检查更新";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
