unit Calc;

interface

uses
  SysUtils;

{$I calc.inc}

var
  Counter: Integer;

function Twice(N: Integer): Integer;
function ParseNumber(const S: string): Integer;

implementation

{$IFDEF DEBUG}
const
  Mode = 'debug';
{$ENDIF}

function Twice(N: Integer): Integer;
begin
  Inc(Counter);
  Result := N * Factor;
end;

function ParseNumber(const S: string): Integer;
begin
  try
    Result := StrToInt(S);
  except
    on E: EConvertError do
      Result := -1;
  end;
end;

end.
