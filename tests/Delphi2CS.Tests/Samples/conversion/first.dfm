object FirstForm: TFirstForm
  Left = 100
  Caption = 'Demo'
  object Button1: TButton
    Left = 8
    Caption = 'Go'
    OnClick = Button1Click
  end
  object Edit1: TEdit
    Top = 40
    Text = 'x'
  end
end
