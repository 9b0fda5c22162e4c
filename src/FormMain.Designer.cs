namespace TestConvNet
{
    partial class FormMain
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.textInfo = new System.Windows.Forms.TextBox();
            this.buttonRun = new System.Windows.Forms.Button();
            this.panelCanvas = new System.Windows.Forms.Panel();
            this.labelImageCount = new System.Windows.Forms.Label();
            this.textLearningRate = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textMomentum = new System.Windows.Forms.TextBox();
            this.textBatchSize = new System.Windows.Forms.TextBox();
            this.textWeightDecay = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.buttonChange = new System.Windows.Forms.Button();
            this.buttonLoadBuilded = new System.Windows.Forms.Button();
            this.checkOnlyTest = new System.Windows.Forms.CheckBox();
            this.textTestImg = new System.Windows.Forms.TextBox();
            this.buttonTestImg = new System.Windows.Forms.Button();
            this.buttonTrain = new System.Windows.Forms.Button();
            this.textThreadNum = new System.Windows.Forms.TextBox();
            this.buttonThreadN = new System.Windows.Forms.Button();
            this.buttonSmart = new System.Windows.Forms.Button();
            this.panelTextUp = new System.Windows.Forms.Panel();
            this.panelGraph = new System.Windows.Forms.Panel();
            this.buttonTestSample = new System.Windows.Forms.Button();
            this.buttonGraphToggle = new System.Windows.Forms.Button();
            this.buttonGraphClear = new System.Windows.Forms.Button();
            this.checkBoxAutoSave = new System.Windows.Forms.CheckBox();
            this.labelSaveAge = new System.Windows.Forms.Label();
            this.buttonEditNet = new System.Windows.Forms.Button();
            this.checkBoxCuda = new System.Windows.Forms.CheckBox();
            this.buttonTest = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textInfo
            // 
            this.textInfo.Location = new System.Drawing.Point(12, 12);
            this.textInfo.Multiline = true;
            this.textInfo.Name = "textInfo";
            this.textInfo.Size = new System.Drawing.Size(370, 200);
            this.textInfo.TabIndex = 0;
            // 
            // buttonRun
            // 
            this.buttonRun.Location = new System.Drawing.Point(311, 381);
            this.buttonRun.Name = "buttonRun";
            this.buttonRun.Size = new System.Drawing.Size(71, 23);
            this.buttonRun.TabIndex = 2;
            this.buttonRun.Text = "Run";
            this.buttonRun.UseVisualStyleBackColor = true;
            this.buttonRun.Click += new System.EventHandler(this.onClickRun);
            // 
            // panelCanvas
            // 
            this.panelCanvas.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelCanvas.CausesValidation = false;
            this.panelCanvas.Location = new System.Drawing.Point(388, 12);
            this.panelCanvas.Name = "panelCanvas";
            this.panelCanvas.Size = new System.Drawing.Size(428, 392);
            this.panelCanvas.TabIndex = 3;
            this.panelCanvas.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaintCanvas);
            this.panelCanvas.MouseClick += new System.Windows.Forms.MouseEventHandler(this.onMouseClickCanvas);
            // 
            // labelImageCount
            // 
            this.labelImageCount.AutoSize = true;
            this.labelImageCount.Location = new System.Drawing.Point(12, 415);
            this.labelImageCount.Name = "labelImageCount";
            this.labelImageCount.Size = new System.Drawing.Size(91, 12);
            this.labelImageCount.TabIndex = 4;
            this.labelImageCount.Text = "Image Count: 1";
            // 
            // textLearningRate
            // 
            this.textLearningRate.Location = new System.Drawing.Point(124, 218);
            this.textLearningRate.Name = "textLearningRate";
            this.textLearningRate.Size = new System.Drawing.Size(55, 21);
            this.textLearningRate.TabIndex = 5;
            this.textLearningRate.Text = "0.01";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 221);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "Learning rate";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 246);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 12);
            this.label2.TabIndex = 7;
            this.label2.Text = "Momentum";
            // 
            // textMomentum
            // 
            this.textMomentum.Location = new System.Drawing.Point(124, 243);
            this.textMomentum.Name = "textMomentum";
            this.textMomentum.Size = new System.Drawing.Size(55, 21);
            this.textMomentum.TabIndex = 8;
            this.textMomentum.Text = "0.9";
            // 
            // textBatchSize
            // 
            this.textBatchSize.Location = new System.Drawing.Point(124, 270);
            this.textBatchSize.Name = "textBatchSize";
            this.textBatchSize.Size = new System.Drawing.Size(55, 21);
            this.textBatchSize.TabIndex = 9;
            this.textBatchSize.Text = "4";
            // 
            // textWeightDecay
            // 
            this.textWeightDecay.Location = new System.Drawing.Point(124, 297);
            this.textWeightDecay.Name = "textWeightDecay";
            this.textWeightDecay.Size = new System.Drawing.Size(55, 21);
            this.textWeightDecay.TabIndex = 10;
            this.textWeightDecay.Text = "0.0001";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 273);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 11;
            this.label3.Text = "Batch size";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 300);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(81, 12);
            this.label4.TabIndex = 12;
            this.label4.Text = "Weight decay";
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(12, 381);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 13;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.onClickSaveJSON);
            // 
            // buttonLoad
            // 
            this.buttonLoad.Location = new System.Drawing.Point(93, 381);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(75, 23);
            this.buttonLoad.TabIndex = 14;
            this.buttonLoad.Text = "Load";
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.onClickLoadJSON);
            // 
            // buttonChange
            // 
            this.buttonChange.Location = new System.Drawing.Point(185, 215);
            this.buttonChange.Name = "buttonChange";
            this.buttonChange.Size = new System.Drawing.Size(21, 103);
            this.buttonChange.TabIndex = 15;
            this.buttonChange.Text = "CHANGE";
            this.buttonChange.UseVisualStyleBackColor = true;
            this.buttonChange.Click += new System.EventHandler(this.onClickChange);
            // 
            // buttonLoadBuilded
            // 
            this.buttonLoadBuilded.Location = new System.Drawing.Point(174, 381);
            this.buttonLoadBuilded.Name = "buttonLoadBuilded";
            this.buttonLoadBuilded.Size = new System.Drawing.Size(97, 23);
            this.buttonLoadBuilded.TabIndex = 16;
            this.buttonLoadBuilded.Text = "Load Trained";
            this.buttonLoadBuilded.UseVisualStyleBackColor = true;
            this.buttonLoadBuilded.Click += new System.EventHandler(this.onClickLoadBuilded);
            // 
            // checkOnlyTest
            // 
            this.checkOnlyTest.AutoSize = true;
            this.checkOnlyTest.Location = new System.Drawing.Point(308, 411);
            this.checkOnlyTest.Name = "checkOnlyTest";
            this.checkOnlyTest.Size = new System.Drawing.Size(74, 16);
            this.checkOnlyTest.TabIndex = 18;
            this.checkOnlyTest.Text = "Only test";
            this.checkOnlyTest.UseVisualStyleBackColor = true;
            // 
            // textTestImg
            // 
            this.textTestImg.Location = new System.Drawing.Point(250, 218);
            this.textTestImg.Name = "textTestImg";
            this.textTestImg.Size = new System.Drawing.Size(55, 21);
            this.textTestImg.TabIndex = 19;
            this.textTestImg.Text = "10";
            // 
            // buttonTestImg
            // 
            this.buttonTestImg.Location = new System.Drawing.Point(311, 216);
            this.buttonTestImg.Name = "buttonTestImg";
            this.buttonTestImg.Size = new System.Drawing.Size(71, 23);
            this.buttonTestImg.TabIndex = 20;
            this.buttonTestImg.Text = "Test";
            this.buttonTestImg.UseVisualStyleBackColor = true;
            this.buttonTestImg.Click += new System.EventHandler(this.onClickTestImg);
            // 
            // buttonTrain
            // 
            this.buttonTrain.Location = new System.Drawing.Point(311, 240);
            this.buttonTrain.Name = "buttonTrain";
            this.buttonTrain.Size = new System.Drawing.Size(71, 24);
            this.buttonTrain.TabIndex = 21;
            this.buttonTrain.Text = "Train";
            this.buttonTrain.UseVisualStyleBackColor = true;
            this.buttonTrain.Click += new System.EventHandler(this.onClickTrainImg);
            // 
            // textThreadNum
            // 
            this.textThreadNum.Location = new System.Drawing.Point(124, 324);
            this.textThreadNum.Name = "textThreadNum";
            this.textThreadNum.Size = new System.Drawing.Size(55, 21);
            this.textThreadNum.TabIndex = 25;
            this.textThreadNum.Text = "5";
            // 
            // buttonThreadN
            // 
            this.buttonThreadN.Location = new System.Drawing.Point(12, 323);
            this.buttonThreadN.Name = "buttonThreadN";
            this.buttonThreadN.Size = new System.Drawing.Size(90, 23);
            this.buttonThreadN.TabIndex = 26;
            this.buttonThreadN.Text = "Thread Num";
            this.buttonThreadN.UseVisualStyleBackColor = true;
            this.buttonThreadN.Click += new System.EventHandler(this.onClickThreadNum);
            // 
            // buttonSmart
            // 
            this.buttonSmart.Location = new System.Drawing.Point(234, 240);
            this.buttonSmart.Name = "buttonSmart";
            this.buttonSmart.Size = new System.Drawing.Size(71, 24);
            this.buttonSmart.TabIndex = 27;
            this.buttonSmart.Text = "S.Train";
            this.buttonSmart.UseVisualStyleBackColor = true;
            this.buttonSmart.Click += new System.EventHandler(this.onClickSmartTrain);
            // 
            // panelTextUp
            // 
            this.panelTextUp.Location = new System.Drawing.Point(0, 0);
            this.panelTextUp.Name = "panelTextUp";
            this.panelTextUp.Size = new System.Drawing.Size(10, 10);
            this.panelTextUp.TabIndex = 28;
            this.panelTextUp.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaintTextUp);
            // 
            // panelGraph
            // 
            this.panelGraph.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelGraph.Location = new System.Drawing.Point(12, 435);
            this.panelGraph.Name = "panelGraph";
            this.panelGraph.Size = new System.Drawing.Size(370, 160);
            this.panelGraph.TabIndex = 29;
            this.panelGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaintGraph);
            // 
            // buttonTestSample
            // 
            this.buttonTestSample.Location = new System.Drawing.Point(311, 267);
            this.buttonTestSample.Name = "buttonTestSample";
            this.buttonTestSample.Size = new System.Drawing.Size(71, 24);
            this.buttonTestSample.TabIndex = 30;
            this.buttonTestSample.Text = "Image Test";
            this.buttonTestSample.UseVisualStyleBackColor = true;
            this.buttonTestSample.Click += new System.EventHandler(this.onClickTestImage);
            // 
            // buttonGraphToggle
            // 
            this.buttonGraphToggle.BackColor = System.Drawing.SystemColors.Control;
            this.buttonGraphToggle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonGraphToggle.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonGraphToggle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonGraphToggle.Location = new System.Drawing.Point(214, 411);
            this.buttonGraphToggle.Margin = new System.Windows.Forms.Padding(2);
            this.buttonGraphToggle.Name = "buttonGraphToggle";
            this.buttonGraphToggle.Size = new System.Drawing.Size(57, 25);
            this.buttonGraphToggle.TabIndex = 31;
            this.buttonGraphToggle.Text = "Loss";
            this.buttonGraphToggle.UseVisualStyleBackColor = false;
            this.buttonGraphToggle.Click += new System.EventHandler(this.onClickGraphToggle);
            // 
            // buttonGraphClear
            // 
            this.buttonGraphClear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonGraphClear.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonGraphClear.Location = new System.Drawing.Point(158, 411);
            this.buttonGraphClear.Name = "buttonGraphClear";
            this.buttonGraphClear.Size = new System.Drawing.Size(52, 25);
            this.buttonGraphClear.TabIndex = 32;
            this.buttonGraphClear.Text = "Clear";
            this.buttonGraphClear.UseVisualStyleBackColor = true;
            this.buttonGraphClear.Click += new System.EventHandler(this.onClickGraphClear);
            // 
            // checkBoxAutoSave
            // 
            this.checkBoxAutoSave.AutoSize = true;
            this.checkBoxAutoSave.Location = new System.Drawing.Point(12, 359);
            this.checkBoxAutoSave.Name = "checkBoxAutoSave";
            this.checkBoxAutoSave.Size = new System.Drawing.Size(77, 16);
            this.checkBoxAutoSave.TabIndex = 33;
            this.checkBoxAutoSave.Text = "AutoSave";
            this.checkBoxAutoSave.UseVisualStyleBackColor = true;
            // 
            // labelSaveAge
            // 
            this.labelSaveAge.AutoSize = true;
            this.labelSaveAge.Location = new System.Drawing.Point(98, 359);
            this.labelSaveAge.Name = "labelSaveAge";
            this.labelSaveAge.Size = new System.Drawing.Size(64, 12);
            this.labelSaveAge.TabIndex = 34;
            this.labelSaveAge.Text = "save step:";
            // 
            // buttonEditNet
            // 
            this.buttonEditNet.Location = new System.Drawing.Point(311, 300);
            this.buttonEditNet.Name = "buttonEditNet";
            this.buttonEditNet.Size = new System.Drawing.Size(71, 24);
            this.buttonEditNet.TabIndex = 35;
            this.buttonEditNet.Text = "Edit Net";
            this.buttonEditNet.UseVisualStyleBackColor = true;
            this.buttonEditNet.Click += new System.EventHandler(this.buttonEditNet_Click);
            // 
            // checkBoxCuda
            // 
            this.checkBoxCuda.AutoSize = true;
            this.checkBoxCuda.Location = new System.Drawing.Point(308, 359);
            this.checkBoxCuda.Name = "checkBoxCuda";
            this.checkBoxCuda.Size = new System.Drawing.Size(54, 16);
            this.checkBoxCuda.TabIndex = 36;
            this.checkBoxCuda.Text = "Cuda";
            this.checkBoxCuda.UseVisualStyleBackColor = true;
            this.checkBoxCuda.CheckedChanged += new System.EventHandler(this.checkBoxCuda_CheckedChanged);
            // 
            // buttonTest
            // 
            this.buttonTest.Location = new System.Drawing.Point(234, 330);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(71, 23);
            this.buttonTest.TabIndex = 37;
            this.buttonTest.Text = "Test";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.ClientSize = new System.Drawing.Size(819, 612);
            this.Controls.Add(this.buttonTest);
            this.Controls.Add(this.checkBoxCuda);
            this.Controls.Add(this.buttonEditNet);
            this.Controls.Add(this.labelSaveAge);
            this.Controls.Add(this.checkBoxAutoSave);
            this.Controls.Add(this.buttonGraphToggle);
            this.Controls.Add(this.buttonGraphClear);
            this.Controls.Add(this.buttonTestSample);
            this.Controls.Add(this.panelGraph);
            this.Controls.Add(this.panelTextUp);
            this.Controls.Add(this.buttonSmart);
            this.Controls.Add(this.buttonThreadN);
            this.Controls.Add(this.textThreadNum);
            this.Controls.Add(this.buttonTrain);
            this.Controls.Add(this.buttonTestImg);
            this.Controls.Add(this.textTestImg);
            this.Controls.Add(this.checkOnlyTest);
            this.Controls.Add(this.buttonLoadBuilded);
            this.Controls.Add(this.buttonChange);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textWeightDecay);
            this.Controls.Add(this.textBatchSize);
            this.Controls.Add(this.textMomentum);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textLearningRate);
            this.Controls.Add(this.labelImageCount);
            this.Controls.Add(this.panelCanvas);
            this.Controls.Add(this.buttonRun);
            this.Controls.Add(this.textInfo);
            this.Name = "FormMain";
            this.Text = "FormMain";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.onClosedMainForm);
            this.ResizeEnd += new System.EventHandler(this.onResizeMainForm);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox textInfo;
        private System.Windows.Forms.Button buttonRun;
        private System.Windows.Forms.Panel panelCanvas;
        private System.Windows.Forms.Label labelImageCount;
        private System.Windows.Forms.TextBox textLearningRate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textMomentum;
        private System.Windows.Forms.TextBox textBatchSize;
        private System.Windows.Forms.TextBox textWeightDecay;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.Button buttonChange;
        private System.Windows.Forms.Button buttonLoadBuilded;
        private System.Windows.Forms.CheckBox checkOnlyTest;
        private System.Windows.Forms.TextBox textTestImg;
        private System.Windows.Forms.Button buttonTestImg;
        private System.Windows.Forms.Button buttonTrain;
        private System.Windows.Forms.TextBox textThreadNum;
        private System.Windows.Forms.Button buttonThreadN;
        private System.Windows.Forms.Button buttonSmart;
        private System.Windows.Forms.Panel panelTextUp;
        private System.Windows.Forms.Panel panelGraph;
        private System.Windows.Forms.Button buttonTestSample;
        private System.Windows.Forms.Button buttonGraphToggle;
        private System.Windows.Forms.Button buttonGraphClear;
        private System.Windows.Forms.CheckBox checkBoxAutoSave;
        private System.Windows.Forms.Label labelSaveAge;
        private System.Windows.Forms.Button buttonEditNet;
        private System.Windows.Forms.CheckBox checkBoxCuda;
        private System.Windows.Forms.Button buttonTest;
    }
}
