#!/usr/bin/env python3
"""Builds the parse tables of Parser, Parser2 and YaccParser from their grammars.

usage: python3 001_part/grammar/tables.py [Parser|Parser2|YaccParser ...]

Each grammar (grammar/<Class>.y, with the shared token list tokens.inc put in front of it) goes
through Plan 9 yacc (Debian package 9base). Its tables use yacc's own token numbers; they are
packed again here with the numbers the lexer returns (characters as themselves, names as declared
in tokens.inc, end of input 0, error 256) and written to src/<Class>.Tables.cs: the eight tables in
the order the class declares them, then each token constant in the order the class declares its
ints, then the error code, the table length and the shift boundary. Rule n of the grammar is
"case n" in the class's action switch. yacc's y.tab.c and y.output stay in /tmp/<Class>-yacc/.
"""
import os, re, subprocess, sys

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(HERE, '..', 'src')
YACC = '/usr/lib/plan9/bin/yacc'
YACCPAR = '/usr/lib/plan9/yacc/yaccpar'
FLAG = -1000


def run_yacc(name):
    work = '/tmp/%s-yacc' % name
    os.makedirs(work, exist_ok=True)
    if not os.path.exists(YACCPAR):
        os.makedirs(os.path.dirname(YACCPAR), exist_ok=True)
        with open(YACCPAR, 'w') as f:
            f.write('$A\n')
    with open(os.path.join(HERE, 'tokens.inc')) as f:
        text = f.read()
    with open(os.path.join(HERE, name + '.y')) as f:
        text += f.read()
    with open(os.path.join(work, name + '.y'), 'w') as f:
        f.write(text)
    out = subprocess.run([YACC, '-v', name + '.y'], cwd=work, capture_output=True, text=True)
    sys.stderr.write(out.stdout + out.stderr)
    if out.returncode != 0 or not os.path.exists(os.path.join(work, 'y.tab.c')):
        sys.exit('yacc failed on %s.y' % name)
    with open(os.path.join(work, 'y.tab.c')) as f:
        return f.read()


def arrays(c):
    tables = {}
    for m in re.finditer(r'(\w+)\[\]\s*=\s*\{([^}]*)\}', c):
        tables[m.group(1)] = [int(x) for x in m.group(2).replace('\n', ' ').split(',') if x.strip()]
    defines = dict((k, int(v)) for k, v in re.findall(r'#define\s+(YY\w+)\s+(-?\d+)', c))
    return tables, defines


def external_tokens(t, d):
    """Maps yacc's token numbers to the lexer's."""
    ext = {1: 0, 2: 256}
    for ch, i in enumerate(t['yytok1']):
        if i > 2:
            ext[i] = ch
    for k, i in enumerate(t['yytok2']):
        if i > 2:
            ext[i] = d['YYPRIVATE'] + k
    tok3 = t['yytok3']
    for k in range(0, len(tok3) - 1, 2):
        ext[tok3[k + 1]] = tok3[k]
    return ext


def repack(t, d):
    act, pact, pgo, chk = t['yyact'], t['yypact'], t['yypgo'], t['yychk']
    last = d['YYLAST']
    ext = external_tokens(t, d)
    nstates = len(pact)
    newchk = [c if c <= 0 else ext[c] for c in chk]
    # The shifts of each state, by external token.
    shifts = []
    for s in range(nstates):
        row = {}
        if pact[s] > FLAG:
            for i, e in ext.items():
                j = pact[s] + i
                if 0 <= j < last and chk[act[j]] == i:
                    row[e] = act[j]
        shifts.append(row)
    # The gotos of each nonterminal that differ from its default.
    gotos = []
    for n in range(len(pgo)):
        default = act[pgo[n]] if n else 0
        row = {}
        if n:
            for s in range(nstates):
                j = pgo[n] + s + 1
                if j < last and chk[act[j]] == -n and act[j] != default:
                    row[s] = act[j]
        gotos.append((default, row))

    table = {}
    def fits(base, cells):
        return all(base + k >= 0 and table.get(base + k, v) == v for k, v in cells.items())
    newpact = [FLAG] * nstates
    used = {}
    for s in sorted(range(nstates), key=lambda s: -len(shifts[s])):
        row = shifts[s]
        if not row:
            continue
        key = tuple(sorted(row.items()))
        if key in used:
            newpact[s] = used[key]
            continue
        base = -min(row)
        # A base is taken by one row only: any filled cell it can see must belong to that row.
        while base in used.values() or not fits(base, row):
            base += 1
        for k, v in row.items():
            table[base + k] = v
        used[key] = base
        newpact[s] = base
    newpgo = [0] * len(pgo)
    for n in range(1, len(pgo)):
        default, row = gotos[n]
        cells = dict((s + 1, v) for s, v in row.items())
        cells[0] = default
        base = 0
        while not fits(base, cells):
            base += 1
        for k, v in cells.items():
            table[base + k] = v
        newpgo[n] = base
    size = max(table) + 1
    newact = [table.get(j, 0) for j in range(size)]
    exca = list(t['yyexca'])
    k = 0
    while k < len(exca):
        if exca[k] == -1:
            k += 2
            while exca[k] >= 0:
                exca[k] = ext[exca[k]]
                k += 2
            k += 2
        else:
            k += 2
    return [exca, newact, newpact, newpgo, t['yyr1'], t['yyr2'], newchk, t['yydef']], size


def write(name, tables, size, tokens):
    with open(os.path.join(SRC, name + '.cs')) as f:
        decl = f.read()
    arrays_ = re.findall(r'public static int\[\] (\w+);', decl)
    ints = re.findall(r'public static int (\w+);', decl)
    lines = ['// Generated by grammar/tables.py from grammar/%s.y; do not edit.' % name,
             'public partial class %s' % name, '{', '\tstatic %s()' % name, '\t{']
    for field, values in zip(arrays_, tables):
        body = ''
        for k in range(0, len(values), 20):
            body += '\t\t\t' + ', '.join(str(v) for v in values[k:k + 20]) + ',\n'
        lines.append('\t\t%s = new int[] {\n%s\t\t};' % (field, body))
    for field, value in zip(ints, tokens):
        lines.append('\t\t%s = %d;' % (field, value))
    special = {len(tokens): 256, len(tokens) + 2: size, len(tokens) + 5: FLAG}
    for k, value in sorted(special.items()):
        lines.append('\t\t%s = %d;' % (ints[k], value))
    lines += ['\t}', '}', '']
    with open(os.path.join(SRC, name + '.Tables.cs'), 'w') as f:
        f.write('\n'.join(lines))


def main():
    with open(os.path.join(HERE, 'tokens.inc')) as f:
        tokens = [int(v) for v in re.findall(r'^%token\s+\w+\s+(\d+)', f.read(), re.M)]
    for name in sys.argv[1:] or ['Parser', 'Parser2', 'YaccParser']:
        c = run_yacc(name)
        t, d = arrays(c)
        tables, size = repack(t, d)
        write(name, tables, size, tokens)
        print('%s: %d rules, %d states, table length %d' % (name, len(t['yyr1']) - 1, len(t['yypact']), size))


if __name__ == '__main__':
    main()
